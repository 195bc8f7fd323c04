namespace MyEnum
{
    public enum GuildWarSpotType
    {
        None,
        Empty,
        Neutral,
        Basement,
    }
}
