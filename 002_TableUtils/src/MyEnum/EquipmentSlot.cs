namespace MyEnum
{
    public enum EquipmentSlot
    {
        Earring = 3,
        Necklace,
        Ring,
    }
}
