namespace MyEnum
{
    public enum AccountPopupTabType
    {
        TimeReward,
    }
}
