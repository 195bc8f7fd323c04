namespace MyEnum
{
    public enum SubInventoryType
    {
        Hero,
        Equipment,
    }
}
