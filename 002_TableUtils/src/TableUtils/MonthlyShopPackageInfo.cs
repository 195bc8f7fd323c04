using SimpleJSON;

namespace TableUtils
{
    public class MonthlyShopPackageInfo : TableInfoBase
    {
        public MonthlyShopPackageInfo() : base("MonthlyShopPackageInfo")
        {
        }

        public string GetCostString(string monthlyShopPackageIndex)
        {
            string str = string.Empty;
            JSONNode monthlyShopPackageInfo = Get(monthlyShopPackageIndex);

            if (MyAuthInfo.IsStoveAccountType())
            {
                string itemID = monthlyShopPackageInfo["ITEM_ID_STOVE"].Value;
                str = StoveHandler.GetMarketItemCostString(itemID);
            }
            else
            {
                str = string.Format("{0:0.#####}", 0);
            }
            return str;
        }
    }
}
