namespace MyEnum
{
    public enum HEROICON_TYPE
    {
        ALL,
        ONLY_I,
        ONLY_IE,
        ONLY_ILE,
        ONLY_ILEP,
    }
}
