namespace TableUtils
{
    public class UserLevelInfo : TableInfoBase
    {
        public UserLevelInfo() : base("UserLevelInfo")
        {
        }
    }
}
