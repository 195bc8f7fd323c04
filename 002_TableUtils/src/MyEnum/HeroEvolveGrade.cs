namespace MyEnum
{
    public enum HeroEvolveGrade
    {
        Common = 1,
        Epic = 6,
    }
}
