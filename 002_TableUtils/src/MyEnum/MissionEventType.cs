namespace MyEnum
{
    public enum MissionEventType
    {
        Battleflag,
        Flame,
        RaidClear,
        Thanksgiving,
        Type007,
    }
}
