namespace MyEnum
{
    public enum TimeEventRateUpType
    {
        Gold,
        HeroExp,
    }
}
