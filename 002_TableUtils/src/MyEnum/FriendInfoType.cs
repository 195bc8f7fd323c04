namespace MyEnum
{
    public enum FriendInfoType
    {
        Detail,
        ArenaFootage,
        MagicTowerFootage,
    }
}
