using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 일반 상점: 탭(ShopInfo 의 상점)별 ShopProductInfo 상품을 재화로 산다.
public class NormalShopPanel : MonoBehaviourSingleton<NormalShopPanel>
{
    public CustomText ShopNameText;
    public Transform ProductContainer;
    public CostButton ProductButtonPrefab;

    private string _shopIndex;

    public static void OpenShopTab(string shopIndex)
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.NormalShop, null, shopIndex);
    }

    protected override void Awake()
    {
        base.Awake();
        ProductButtonPrefab.SetActive(false);
    }

    public void ApplyData(object[] args)
    {
        _shopIndex = args != null && args.Length > 0 ? (string)args[0] : null;
        if (gameObject.activeInHierarchy)
        {
            UpdateProducts();
        }
    }

    private void OnEnable()
    {
        MonoBehaviourSingleton<MyAccountInfo>.Instance.ShopInfo
            .TakeUntilDisable(this)
            .Subscribe(_ => UpdateProducts())
            .AddTo(this);
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetShopInfo_AsObservable().TakeUntilDisable(this).Subscribe();
    }

    private void UpdateProducts()
    {
        JSONNode jShopTable = TableUtils.Tables.ShopInfo.GetTable();
        // 표에 없는 탭이면 첫 상점을 연다
        string shopIndex = jShopTable.ContainsKey(_shopIndex ?? string.Empty) ? _shopIndex : jShopTable.Keys.FirstOrDefault();
        ShopNameText.text = shopIndex != null ? CustomText.translateText(jShopTable[shopIndex]["Name"].Value) : string.Empty;

        ProductContainer.DestroyAllChildren();
        foreach (JSONNode jProduct in TableUtils.Tables.ShopProductInfo.GetTable().Childs.Where(product => product["ShopIndex"].Value == shopIndex))
        {
            JSONNode product = jProduct;
            CostButton button = Instantiate(ProductButtonPrefab, ProductContainer);
            MyEnum.CostType costType = Util.ToEnum<MyEnum.CostType>(product["CostType"].Value);
            int limit = product["DailyPurchaseLimit"].AsInt;
            int purchased = GetPurchaseCount(product["Index"].Value);
            string name = DynamicItemName.GetName(product["ProductType"].Value, product["ProductIndex"].Value) + " x" + product["ProductCount"].AsInt;
            button.LabelText.text = limit > 0 ? name + " (" + (limit - purchased) + "/" + limit + ")" : name;
            button.SetCost(product["Cost"].AsInt, costType);
            button.interactable = limit == 0 || purchased < limit;
            button.OnClickAsObservable()
                .TakeUntilDestroy(button)
                .Subscribe(_ => DialogManager.CreateCostConfirmPopup("{ConfirmBuyShopProductTitle}", "{ConfirmBuyShopProduct}", product["Cost"].AsInt, costType, () => Buy(product["Index"].Value)));
            button.SetActive(true);
        }
    }

    private int GetPurchaseCount(string productIndex)
    {
        JSONNode jPurchase = MonoBehaviourSingleton<MyAccountInfo>.Instance.ShopInfo.Value["Purchases"].Childs.FirstOrDefault(purchase => purchase["Index"].Value == productIndex);
        return jPurchase != null ? jPurchase["Count"].AsInt : 0;
    }

    private void Buy(string productIndex)
    {
        JSONNode jParams = new JSONClass();
        jParams["ProductIndex"] = productIndex;
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/shop/buy", HTTPMethods.Post, jParams)
            .Subscribe(data =>
            {
                DialogManager.CreateCommonRewardPopup("{Shop_Buy_Result}", string.Empty, data);
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetShopInfo_AsObservable().Subscribe();
            }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
}
