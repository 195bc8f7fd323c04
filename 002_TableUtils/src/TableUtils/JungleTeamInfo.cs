namespace TableUtils
{
    public class JungleTeamInfo : TableInfoBase
    {
        public JungleTeamInfo() : base("JungleTeamInfo")
        {
        }
    }
}
