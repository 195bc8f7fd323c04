namespace MyEnum
{
    public enum AllHeroItem_SelectType
    {
        Selectable,
        Selected,
    }
}
