namespace MyEnum
{
    public enum HeroCollectionSetStatus
    {
        NeedMoreHero,
        CanReceiveReward,
        Completed,
    }
}
