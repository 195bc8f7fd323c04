namespace MyEnum
{
    public enum CurrencyType
    {
        RaidStamina,
    }
}
