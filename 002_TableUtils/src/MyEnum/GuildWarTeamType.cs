namespace MyEnum
{
    public enum GuildWarTeamType
    {
        A,
        B,
        C,
    }
}
