namespace MyEnum
{
    public enum LocalNotificationType
    {
        Jungle,
        Stamina,
        Summon,
        TimeReward,
    }
}
