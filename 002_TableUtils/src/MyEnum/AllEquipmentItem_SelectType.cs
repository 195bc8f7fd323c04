namespace MyEnum
{
    public enum AllEquipmentItem_SelectType
    {
        None,
        Selectable,
        Selected,
    }
}
