using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 상점 상품 구매 확인: 이벤트 상점 상품, 가격과 메시지. 확인하면 구매를 보내고 결과 보상 팝업을 띄운다.
public class BuyShopProductConfirmPopup : PopupBase
{
    public CustomText MessageText;
    public PropertyIcon ProductIcon;
    public CustomText NameText;
    public ExtendButton CancelButton;
    public CostButton ConfirmButton;

    private string _productIndex;

    protected override void Awake()
    {
        base.Awake();

        ConfirmButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Buy();
            ClosePopup();
        });

        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => ClosePopup());
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        // _data[0] 은 상점 종류 (MyEnum.ShopTypeForConfirmPopup: Event 뿐)
        MessageText.SetText((string)_data[1]);
        _productIndex = (string)_data[2];

        JSONNode productInfo = TableUtils.Tables.EventShopProductInfo.Get(_productIndex);
        ProductIcon.Init(productInfo["ProductType"].Value, productInfo["ProductIndex"].Value, productInfo["ProductCount"].AsInt);
        NameText.SetText(DynamicItemName.GetName(productInfo["ProductType"].Value, productInfo["ProductIndex"].Value));
        ConfirmButton.SetCost(productInfo["Cost"].AsInt, Util.ToEnum<MyEnum.CostType>(productInfo["CostType"].Value));
    }

    private void Buy()
    {
        JSONNode jParams = new JSONClass();
        jParams["EventShopProductIndex"] = _productIndex;
        string eventShopIndex = TableUtils.Tables.EventShopProductInfo.GetEventShopIndex(_productIndex);
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/event-shop/" + eventShopIndex + "/buy", HTTPMethods.Post, jParams)
            .Subscribe(data => DialogManager.CreateCommonRewardPopup("{Shop_Buy_Result}", string.Empty, data),
                       MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
}
