namespace MyEnum
{
    public enum UnitType
    {
        Hero,
    }
}
