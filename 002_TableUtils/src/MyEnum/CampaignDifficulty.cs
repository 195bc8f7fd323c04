namespace MyEnum
{
    public enum CampaignDifficulty
    {
        Normal,
        Hard,
        Count,
    }
}
