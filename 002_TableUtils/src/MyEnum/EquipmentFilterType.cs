namespace MyEnum
{
    public enum EquipmentFilterType
    {
        All,
        Set,
        Earring,
        Necklace,
        Ring,
    }
}
