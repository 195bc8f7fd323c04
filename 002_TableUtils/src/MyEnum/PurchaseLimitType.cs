namespace MyEnum
{
    public enum PurchaseLimitType
    {
        Daily,
        Weekly,
        Monthly,
        Total,
    }
}
