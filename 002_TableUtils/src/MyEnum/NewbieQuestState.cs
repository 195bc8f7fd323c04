namespace MyEnum
{
    public enum NewbieQuestState
    {
        Ready,
        Working,
        Complete,
        Ended,
    }
}
