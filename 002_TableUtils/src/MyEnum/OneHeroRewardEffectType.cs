namespace MyEnum
{
    public enum OneHeroRewardEffectType
    {
        None,
    }
}
