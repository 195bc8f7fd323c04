namespace MyEnum
{
    public enum TimeEventStateType
    {
        None,
        AlwaysActive,
        TimeLimitedActive,
    }
}
