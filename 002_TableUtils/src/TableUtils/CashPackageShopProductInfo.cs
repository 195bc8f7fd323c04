namespace TableUtils
{
    public class CashPackageShopProductInfo : TableInfoBase
    {
        public class PurchaseLimit
        {
            public enum TYPE
            {
                NONE,
                DAILY,
                WEEKLY,
                MONTHLY,
                TOTAL,
            }

            public TYPE PurchaseLimitType { get; private set; }
            public int PurchaseLimitCount { get; private set; }
            public string PurchaseCountKey { get; private set; }

            public PurchaseLimit(TYPE purchaseLimitType, int purchaseLimitCount, string purchaseCountKey)
            {
                PurchaseLimitType = purchaseLimitType;
                PurchaseLimitCount = purchaseLimitCount;
                PurchaseCountKey = purchaseCountKey;
            }
        }

        // TYPE 순서대로 (DAILY, WEEKLY, MONTHLY, TOTAL) 컬럼/구매 횟수 키의 앞부분
        private static readonly string[] _periods = { "Daily", "Weekly", "Monthly", string.Empty };

        public CashPackageShopProductInfo() : base("CashPackageShopProductInfo")
        {
        }

        public PurchaseLimit GetPurchaseLimit(string cashPackageShopProductIndex)
        {
            var jProductInfo = Get(cashPackageShopProductIndex);
            for (int i = 0; i < _periods.Length; ++i)
            {
                var limitCount = jProductInfo[_periods[i] + "PurchaseLimit"].AsInt;
                if (limitCount > 0)
                {
                    return new PurchaseLimit((PurchaseLimit.TYPE)(i + 1), limitCount, _periods[i] + "PurchaseCount");
                }
            }

            return new PurchaseLimit(PurchaseLimit.TYPE.NONE, 0, string.Empty);
        }
    }
}
