namespace MyEnum
{
    public enum POPUPWINDOW_CLOSETYPE
    {
        CLOSE_BUTTON,
        WHOLE_SCREEN,
        WHOLE_SCREEN_EXCEPT_POPUP,
    }
}
