public static class Constants
{
    public static class Key
    {
        public const string Index = "Index";
        public const string Name = "Name";
        public const string Type = "Type";
        public const string Count = "Count";
        public const string Level = "Level";
        public const string Exp = "Exp";
        public const string ExpRequired = "ExpRequired";
        public const string ExpAmount = "ExpAmount";
        public const string Rewards = "Rewards";
        public const string ChangedData = "ChangedData";
        public const string Description = "Description";
        public const string ImageName = "ImageName";
        public const string CustomParams = "CustomParams";
        public const string GoldRate = "GoldRate";
        public const string HeroExpRate = "HeroExpRate";
        public const string IsBonus = "IsBonus";
        public const string CompleteCount = "CompleteCount";
        public const string AcquiredEpisodePoint = "AcquiredEpisodePoint";
        public const string ActiveTimeEventIdForCampaignReward = "ActiveTimeEventIdForCampaignReward";
        public const string WithdrawalExpBookCount = "WithdrawalExpBookCount";
        public const string OverflowedHeroExp = "OverflowedHeroExp";
        public const string GuildToken = "GuildToken";
        public const string GuildPoint = "GuildPoint";
        public const string RaidToken = "RaidToken";
        public const string MagicTowerToken = "MagicTowerToken";
        public const string ArenaToken = "ArenaToken";
        public const string SiegeToken = "SiegeToken";
        public const string CastleToken = "CastleToken";
        public const string SkirmishToken = "SkirmishToken";
    }

    public static class Type
    {
        public const string Gold = "Gold";
        public const string MagicGem = "MagicGem";
    }

    public static class Table
    {
        public const string UserLevelInfo = "UserLevelInfo";
        public const string ExpBookInfo = "ExpBookInfo";
    }

    public static class PropertyIcon
    {
        public static class Type
        {
            public const string ExpBook = "ExpBook";
        }
    }

    public static class UIPrefabPath
    {
        public const string ProbabilityInfoPopup = "ProbabilityInfoPopup";
        public const string AttendanceShopPopup = "AttendanceShopPopup";
    }

    public static class Param
    {
        public const string DisplayRaidTokenInBattleResult = "DisplayRaidTokenInBattleResult";
        public const string HideProbability = "HideProbability";
    }
}
