namespace MyEnum
{
    public enum GuildMemberSortType
    {
        Role,
        Nickname,
        AttendedToday,
        AttendedYesterday,
        ContributedGuildPoint,
    }
}
