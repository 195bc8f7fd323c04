namespace MyEnum
{
    public enum WorldJobEventState
    {
        Ready,
        Calculating,
        Complete,
    }
}
