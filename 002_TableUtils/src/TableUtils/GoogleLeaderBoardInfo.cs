namespace TableUtils
{
    public class GoogleLeaderBoardInfo : TableInfoBase
    {
        public GoogleLeaderBoardInfo() : base("GoogleLeaderBoardInfo")
        {
        }
    }
}
