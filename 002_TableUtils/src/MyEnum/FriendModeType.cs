namespace MyEnum
{
    public enum FriendModeType
    {
        RandomArena,
        Arena,
    }
}
