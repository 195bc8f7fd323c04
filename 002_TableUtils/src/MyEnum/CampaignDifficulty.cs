namespace MyEnum
{
    public enum CampaignDifficulty
    {
        Count,
    }
}
