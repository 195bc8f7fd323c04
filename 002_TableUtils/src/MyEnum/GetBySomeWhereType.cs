namespace MyEnum
{
    public enum GetBySomeWhereType
    {
        CashPackageShopBuy,
        CastleRewards,
        ChallengeQuestRewards,
        CombinationSystem,
        EquipmentTransform,
        GuildWarContributeRewards,
        Newbie2QuestRewards,
        ProductSell,
        RampartRewards,
        TimeRewards,
        EquipmentSell,
    }
}
