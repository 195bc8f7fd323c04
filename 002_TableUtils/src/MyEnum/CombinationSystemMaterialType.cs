namespace MyEnum
{
    public enum CombinationSystemMaterialType
    {
        Hero,
        Equipment,
        Shard,
        Piece,
    }
}
