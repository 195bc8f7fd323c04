namespace TableUtils
{
    public class CostumeShopProductInfo : ShopProductInfo
    {
        public CostumeShopProductInfo() : base("CostumeShopProductInfo")
        {
        }
    }
}
