namespace MyEnum
{
    public enum ShopTypeForConfirmPopup
    {
        Event,
    }
}
