namespace MyEnum
{
    public enum GuildMemberRoleType
    {
        ViceMaster,
    }
}
