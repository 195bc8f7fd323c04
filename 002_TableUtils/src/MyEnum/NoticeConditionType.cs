namespace MyEnum
{
    public enum NoticeConditionType
    {
        ChallengeQuest,
        CombinationSystemReady,
        HeroCollectionNewHeroNoticed,
        HeroCollectionRewardReady,
        HeroCollectionSetRewardReady,
        RegisterStoveMember,
        TimeReward,
        UserLevelRewardReady,
    }
}
