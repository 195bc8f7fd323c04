namespace MyEnum
{
    public enum SelectBoxPopupType
    {
        Income,
        Inventory,
    }
}
