namespace MyEnum
{
    // 장비 슬롯: 0~2 기본 장비, 3~5 장신구 (EquipmentSlot_345 조건으로 열림)
    public enum EquipmentSlot
    {
        Weapon,
        Armor,
        Helmet,
        Earring,
        Necklace,
        Ring,
    }
}
