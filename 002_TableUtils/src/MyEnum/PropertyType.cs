namespace MyEnum
{
    public enum PropertyType
    {
        ExpBook,
    }
}
