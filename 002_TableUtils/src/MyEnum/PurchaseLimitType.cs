namespace MyEnum
{
    public enum PurchaseLimitType
    {
    }
}
