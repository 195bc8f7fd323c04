namespace MyEnum
{
    public enum TapjoyUserCohort
    {
        Level,
        CumulativePayment,
    }
}
