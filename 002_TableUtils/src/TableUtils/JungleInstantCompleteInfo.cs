namespace TableUtils
{
    public class JungleInstantCompleteInfo : TableInfoBase
    {
        public JungleInstantCompleteInfo() : base("JungleInstantCompleteInfo")
        {
        }
    }
}
