namespace MyEnum
{
    public enum CostType
    {
        None,
        Gold,
        MagicGem,
        AncientGem,
        EventToken,
    }
}
