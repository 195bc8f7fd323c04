namespace MyEnum
{
    public enum FreeSummonState
    {
        Disable,
        Enable,
        EnableAfterTime,
    }
}
