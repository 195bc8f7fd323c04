namespace MyEnum
{
    public enum FriendModeType
    {
        Arena,
        RandomArena,
    }
}
