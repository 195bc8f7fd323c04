namespace MyEnum
{
    public enum WorldType
    {
        Korean,
    }
}
