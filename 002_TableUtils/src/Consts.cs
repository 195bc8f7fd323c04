public static class Consts
{
    public static class Param
    {
        public const string Index = "Index";
        public const string Name = "Name";
        public const string Difficulty = "Difficulty";
        public const string Step = "Step";
        public const string Started = "Started";
        public const string Rewards = "Rewards";
        public const string MapImage = "MapImage";
        public const string RequirePoint = "RequirePoint";
        public const string EpisodePoint = "EpisodePoint";
        public const string UsedEpisodePoint = "UsedEpisodePoint";
        public const string PveGameIndices = "PveGameIndices";
        public const string FitHeroIndices = "FitHeroIndices";
    }
}
