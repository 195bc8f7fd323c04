namespace MyEnum
{
    public enum GuildWarStateType
    {
        None,
        Ready,
        Prepare,
        Match,
        FirstHalf,
        Break,
        SecondHalf,
        Reward,
    }
}
