namespace MyEnum
{
    public enum EpisodeDifficultyType
    {
        Normal,
        Elite,
    }
}
