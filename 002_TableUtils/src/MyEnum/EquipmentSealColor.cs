namespace MyEnum
{
    public enum EquipmentSealColor
    {
    }
}
