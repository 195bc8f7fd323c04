namespace MyEnum
{
    public enum GuildMemberRoleType
    {
        Master,
        ViceMaster,
        Member,
    }
}
