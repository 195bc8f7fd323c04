namespace MyEnum
{
    public enum BattlePositionType
    {
        _5vs5,
        _7vs7,
    }
}
