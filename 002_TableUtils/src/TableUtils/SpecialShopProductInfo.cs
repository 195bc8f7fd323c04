namespace TableUtils
{
    public class SpecialShopProductInfo : ShopProductInfo
    {
        public SpecialShopProductInfo() : base("SpecialShopProductInfo")
        {
        }
    }
}
