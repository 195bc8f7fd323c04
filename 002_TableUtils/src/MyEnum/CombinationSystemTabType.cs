namespace MyEnum
{
    public enum CombinationSystemTabType
    {
        Piece,
        Event,
    }
}
