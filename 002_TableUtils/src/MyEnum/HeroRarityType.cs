namespace MyEnum
{
    public enum HeroRarityType
    {
        Common,
        Uncommon,
        Rare,
        Superior,
        Legend,
    }
}
