namespace MyEnum
{
    public enum CombatPowerCompareResult
    {
        Disable,
        Advantage,
        Tie,
        Disadvantage,
    }
}
