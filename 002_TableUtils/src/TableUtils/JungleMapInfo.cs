namespace TableUtils
{
    public class JungleMapInfo : TableInfoBase
    {
        public JungleMapInfo() : base("JungleMapInfo")
        {
        }
    }
}
