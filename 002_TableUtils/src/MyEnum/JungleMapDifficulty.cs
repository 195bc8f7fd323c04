namespace MyEnum
{
    public enum JungleMapDifficulty
    {
        Normal,
        Expert,
    }
}
