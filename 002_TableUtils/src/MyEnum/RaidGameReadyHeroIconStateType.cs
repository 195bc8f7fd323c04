namespace MyEnum
{
    public enum RaidGameReadyHeroIconStateType
    {
        Selectable,
        Selected,
    }
}
