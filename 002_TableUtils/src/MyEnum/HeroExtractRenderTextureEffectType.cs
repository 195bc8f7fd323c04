namespace MyEnum
{
    public enum HeroExtractRenderTextureEffectType
    {
        Extraction,
    }
}
