namespace MyEnum
{
    public enum ProviderType
    {
        None,
        Stove,
    }
}
