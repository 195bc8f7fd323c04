using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// 상점 상품 한 칸: 상품 아이콘과 이름, 가격 버튼, 구매 제한, 판매 유형. (이벤트 상점의 EventShopListItem 이 물려받는다)
public class NormalShopListItem : MonoBehaviour
{
    public PropertyIcon ProductIcon;
    public CustomText NameText;
    public CostButton BuyButton;
    public CustomText PurchaseLimitText;
    public GameObject SoldOutObject;
    public CustomText SaleTypeText;

    public string ProductIndex { get; private set; }

    public void Init(JSONNode productInfo, string guideTag)
    {
        ProductIndex = productInfo["Index"].Value;
        string productType = productInfo["ProductType"].Value;
        string productIndex = productInfo["ProductIndex"].Value;
        int productCount = productInfo["ProductCount"].AsInt;

        ProductIcon.Init(productType, productIndex, productCount);
        NameText.text = DynamicItemName.GetName(productType, productIndex) + " x" + productCount;
        BuyButton.SetCost(productInfo["Cost"].AsInt, Util.ToEnum<MyEnum.CostType>(productInfo["CostType"].Value));
        BuyButton.interactable = true;
        if (!string.IsNullOrEmpty(guideTag))
            BuyButton.SetGuideTag(guideTag);

        PurchaseLimitText.SetActive(false);
        SoldOutObject.SetActive(false);
        SaleTypeText.SetActive(false);
    }

    // limitCount 가 0이면 제한 없음
    public void SetPurchaseLimit(JSONNode productInfo, MyEnum.PurchaseLimitType purchaseLimitType, int limitCount, int usedCount)
    {
        bool limited = limitCount > 0;
        bool soldOut = limited && usedCount >= limitCount;

        PurchaseLimitText.SetActive(limited);
        if (limited)
            PurchaseLimitText.text = "(" + Mathf.Max(0, limitCount - usedCount) + "/" + limitCount + ")";
        SoldOutObject.SetActive(soldOut);
        BuyButton.interactable = !soldOut;
    }

    // Normal 이 아닌 판매 유형(할인, 인기...)만 표시
    public void SetSaleType(string saleType)
    {
        bool special = !string.IsNullOrEmpty(saleType) && saleType != "Normal";
        SaleTypeText.SetActive(special);
        if (special)
            SaleTypeText.text = Util.GetTs("SaleType_" + saleType);
    }
}
