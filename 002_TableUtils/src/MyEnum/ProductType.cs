namespace MyEnum
{
    public enum ProductType
    {
        Equipment,
        RampartTicket,
    }
}
