namespace MyEnum
{
    public enum ShopTypeForStovePurchase
    {
        Attendance,
        MonthlyBuy,
        MonthlyReserve,
    }
}
