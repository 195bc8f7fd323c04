namespace MyEnum
{
    public enum TapjoyCategory
    {
        ChangedCurrency,
        ChangedProduct,
        Contents,
        CurrentProperty,
        EquipmentAndEnhancement,
        FirstInstall,
        Guide,
        Hero,
        HeroSetPosition,
        Master,
        Shop,
        Social,
    }
}
