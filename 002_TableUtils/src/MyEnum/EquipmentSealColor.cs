namespace MyEnum
{
    // 인장 색 (EquipmentSealInfo.SealColor, EquipmentStatInfo.SealColorSlots)
    public enum EquipmentSealColor
    {
        Red,
        Blue,
    }
}
