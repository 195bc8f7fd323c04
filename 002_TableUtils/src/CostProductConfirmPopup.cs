/*
 * Shows a confirmation popup with two ways to go on: pay a cost through the attached CostButton,
 * or spend a product the player already owns. ApplyData reads eight positional entries from _data,
 * keeps three callbacks, looks up the owned count of the product, and shows the product button and
 * its icon only when that count is positive. Each of the three buttons subscribed in Awake runs
 * its stored callback, if one is set, and then closes the popup.
 */
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class CostProductConfirmPopup : PopupBase
{
    public CustomText MessageText;

    public ExtendButton CancelButton;

    public PrefabAttacher ConfirmCostButtonAttacher;

    public ExtendButton ConfirmProductButton;
    public GameObject ProductIconContainer;
    public CustomText ProductCountText;
    public Image ProductRedAlarmImage;

    private System.Action _onConfirmCost;
    private System.Action _onConfirmProduct;
    private System.Action _onClose;

    private void Awake ()
    {
        var _gameObjectName = gameObject.name;

        // The callback fields are read at click time rather than when subscribing, so whatever the
        // latest ApplyData stored is what runs; the subscriptions end when this object is
        // destroyed.
        ConfirmCostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onConfirmCost != null)
                _onConfirmCost();
            ClosePopup();
        }).AddTo(this);

        ConfirmProductButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onConfirmProduct != null)
                _onConfirmProduct();
            ClosePopup();
        }).AddTo(this);

        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onClose != null)
                _onClose();
            ClosePopup();
        }).AddTo(this);
    }

    void OnEnable()
    {

    }

    protected void OnDestroy()
    {
        if (_onClose != null)
            _onClose();
    }

    protected override void ApplyData()
    {
        base.Awake();

        // _data must hold, in this order: message, cost, cost type, product type, product index,
        // then the cost, product and close callbacks; a cast throws if an entry has another type.
        var message = (string)_data[0];
        int cost = (int)_data[1];
        MyEnum.CostType costType = (MyEnum.CostType)_data[2];
        MyEnum.ProductType productType = (MyEnum.ProductType)_data[3];
        string productIndex = (string)_data[4];
        _onConfirmCost = (System.Action)_data[5];
        _onConfirmProduct = (System.Action)_data[6];
        _onClose = (System.Action)_data[7];

        // The product type's enum value is used as an index into ProductTypesAsString to get the
        // key for the inventory lookup and the icon.
        string productTypeAsString = ConstVar.ProductTypesAsString[(int)productType];
        JSONNode inventoryInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetInventoryProductByIndex(productTypeAsString, productIndex);

        int count = 0;
        // count stays 0 unless the inventory entry has both Id and Count, so a product the player
        // does not own leaves the product button hidden.
        if (inventoryInfo.ContainsKey("Id") && inventoryInfo.ContainsKey("Count"))
        {
            count = inventoryInfo["Count"].AsInt;
        }

        if (0 < count)
        {
            MonoBehaviourSingleton<DynamicItem>.Instance.CreateIcon(productTypeAsString, ProductIconContainer, false, MyEnum.RareEffectType.Never, productIndex);
            ProductCountText.SetText("{SummonTicketCountText}", count);

            bool showRedAlarmImage = false;
            // Only RampartTicket products can show the red alarm image; every other product type
            // hides it.
            if (productType == MyEnum.ProductType.RampartTicket)
            {
                showRedAlarmImage = MonoBehaviourSingleton<MyAccountInfo>.Instance.HaveRampartTicket();
            }
            ProductRedAlarmImage.SetActive(showRedAlarmImage);
        }
        // With count 0 this hides the product button, leaving only the cost and cancel buttons.
        ConfirmProductButton.SetActive(0 < count);

        MessageText.text = message;
        ConfirmCostButtonAttacher.Get<CostButton>().SetCost(cost, costType);
    }
}
