using System;

namespace TableUtils
{
    public class ShopProductInfo : TableInfoBase
    {
        public ShopProductInfo() : base("ShopProductInfo")
        {
        }

        public ShopProductInfo(string tableName) : base(tableName)
        {
        }

        // 구매 제한 값이 들어있는 컬럼으로 제한 타입을 정함
        public MyEnum.PurchaseLimitType GetPurchaseLimitType(string shopProductIndex)
        {
            var jShopProductInfo = Get(shopProductIndex);
            foreach (MyEnum.PurchaseLimitType purchaseLimitType in Enum.GetValues(typeof(MyEnum.PurchaseLimitType)))
            {
                if (jShopProductInfo[ConstVar.PurchaseLimitTypeAsString[(int)purchaseLimitType]].AsInt > 0)
                {
                    return purchaseLimitType;
                }
            }

            return default(MyEnum.PurchaseLimitType);
        }
    }
}
