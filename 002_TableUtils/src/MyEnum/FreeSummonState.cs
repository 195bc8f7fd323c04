namespace MyEnum
{
    public enum FreeSummonState
    {
        Enable,
        EnableAfterTime,
    }
}
