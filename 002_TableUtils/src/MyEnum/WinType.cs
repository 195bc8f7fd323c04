namespace MyEnum
{
    public enum WinType
    {
        Win,
        Defeat,
        Draw,
        WinByDefault,
    }
}
