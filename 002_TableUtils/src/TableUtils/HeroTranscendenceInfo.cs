namespace TableUtils
{
    public class HeroTranscendenceInfo : TableInfoBase
    {
        public HeroTranscendenceInfo() : base("HeroTranscendenceInfo")
        {
        }
    }
}
