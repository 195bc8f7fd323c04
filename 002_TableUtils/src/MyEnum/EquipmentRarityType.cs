namespace MyEnum
{
    public enum EquipmentRarityType
    {
        Uncommon,
        Rare,
        Mythic,
    }
}
