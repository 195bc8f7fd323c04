namespace MyEnum
{
    public enum FriendModeType
    {
    }
}
