namespace MyEnum
{
    public enum LocalNotificationProfileType
    {
        Stamina,
        Summon,
        TimeReward,
    }
}
