namespace MyEnum
{
    // 장비 목록 탭: 전체, 슬롯별 (탭 번호 - 1 = 슬롯), 세트
    public enum EquipmentFilterType
    {
        All,
        Weapon,
        Armor,
        Helmet,
        Earring,
        Necklace,
        Ring,
        Set,
    }
}
