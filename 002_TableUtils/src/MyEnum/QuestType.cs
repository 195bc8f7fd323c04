namespace MyEnum
{
    public enum QuestType
    {
        Daily,
        Weekly,
        Monthly,
        Achievement,
        Special,
        Newbie,
        Newbie2,
    }
}
