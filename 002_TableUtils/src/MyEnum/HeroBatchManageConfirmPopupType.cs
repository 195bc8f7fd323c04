namespace MyEnum
{
    public enum HeroBatchManageConfirmPopupType
    {
        Extract,
        Reinforce,
        Protect,
        Unprotect,
    }
}
