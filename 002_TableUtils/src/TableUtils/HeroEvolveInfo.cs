namespace TableUtils
{
    public class HeroEvolveInfo : TableInfoBase
    {
        public HeroEvolveInfo() : base("HeroEvolveInfo")
        {
        }
    }
}
