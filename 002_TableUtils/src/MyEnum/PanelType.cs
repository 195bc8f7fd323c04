namespace MyEnum
{
    public enum PanelType
    {
        BattlePlay,
        BattleResult,
        ChallengeQuest,
        Collection,
        CombinationSystem,
        CombinationSystemMaterial,
        CostumeShop,
        Episode,
        EpisodeSelect,
        GameReady,
        GuildWarGameReady,
        GuildWarSpotInfo,
        HeroCollectionSet,
        HeroManage,
        Newbie2Quest,
        NewbieQuest,
        RaidGameReady,
        Reborn,
        TranscendenceSuccess,
        HeroViewer,
        SubInventory,
        NormalShop,
    }
}
