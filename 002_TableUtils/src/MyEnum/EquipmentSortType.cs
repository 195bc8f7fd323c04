namespace MyEnum
{
    public enum EquipmentSortType
    {
        Level,
        Rarity,
        EvolveGrade,
        Set,
        Hero,
    }
}
