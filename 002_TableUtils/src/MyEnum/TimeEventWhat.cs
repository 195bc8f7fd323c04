namespace MyEnum
{
    public enum TimeEventWhat
    {
        CombinationSystemEvent,
        EventShop,
        JobEvent,
        MissionEvent,
        SummonTemple,
        SummonTempleMileageMultiply,
        SummonTempleMileageRewardMultiply,
        WorldJobEvent,
    }
}
