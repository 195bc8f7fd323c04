namespace TableUtils
{
    public class DailyResetInfo : TableInfoBase
    {
        public DailyResetInfo() : base("DailyResetInfo")
        {
        }

        // resetCount 번째 초기화의 비용 (컬럼값은 MagicGemCostInfo 의 인덱스)
        public int GetCost(int resetCount, string costKey)
        {
            return Tables.MagicGemCostInfo.GetCost(Get(resetCount)[costKey].Value);
        }

        // resetCount 번째부터 매직젬으로 초기화 할 수 있는 남은 횟수
        public int GetRemainDailyResetCountByMagicGem(int resetCount, string costKey)
        {
            int remainCount = 0;
            while (Containskey((resetCount + remainCount).ToString())
                   && !string.IsNullOrEmpty(Get(resetCount + remainCount)[costKey].Value))
            {
                ++remainCount;
            }

            return remainCount;
        }
    }
}
