namespace TableUtils
{
    public class CashPackageShopGroupInfo : TableInfoBase
    {
        public CashPackageShopGroupInfo() : base("CashPackageShopGroupInfo")
        {
        }
    }
}
