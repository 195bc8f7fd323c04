namespace TableUtils
{
    public class GoogleAchievementInfo : TableInfoBase
    {
        public GoogleAchievementInfo() : base("GoogleAchievementInfo")
        {
        }
    }
}
