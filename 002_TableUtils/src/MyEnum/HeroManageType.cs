namespace MyEnum
{
    public enum HeroManageType
    {
        Info,
        Reinforce,
        Evolve,
        Promotion,
        Equipment,
    }
}
