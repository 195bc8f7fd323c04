namespace MyEnum
{
    public enum RaidPartyInviteType
    {
        Request,
        Accept,
    }
}
