namespace TableUtils
{
    public class NewbieQuestDayRewardInfo : TableInfoBase
    {
        public NewbieQuestDayRewardInfo() : base("NewbieQuestDayRewardInfo")
        {
        }
    }
}
