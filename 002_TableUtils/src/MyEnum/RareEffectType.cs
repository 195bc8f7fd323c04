namespace MyEnum
{
    public enum RareEffectType
    {
        Default,
        Never,
    }
}
