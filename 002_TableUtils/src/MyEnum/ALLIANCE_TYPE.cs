namespace MyEnum
{
    public enum ALLIANCE_TYPE
    {
        ME,
        ALLY,
        ENEMY,
    }
}
