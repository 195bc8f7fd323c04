namespace MyEnum
{
    public enum HEROSORT_TYPE
    {
        NONE,
        CombatPowerDown,
        CombatPowerUp,
        SpeedDown,
        SpeedUp,
        HpDown,
        HpUp,
        AttackPowerDown,
        AttackPowerUp,
        EvolveGradeDown,
        EvolveGradeUp,
        LevelDown,
        LevelUp,
        AtkDown = AttackPowerDown,
    }
}
