namespace MyEnum
{
    public enum AccountType
    {
        None,
        Stove,
        StoveFacebook,
        StoveGooglePlus,
        StoveGuest,
        StoveUnknown,
    }
}
