namespace MyEnum
{
    public enum SummonTempleType
    {
        HeroTemple,
        GearTemple,
        PremiumTemple,
    }
}
