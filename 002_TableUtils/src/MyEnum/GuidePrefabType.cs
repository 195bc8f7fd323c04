namespace MyEnum
{
    public enum GuidePrefabType
    {
        FullScreen,
        FocusBtn,
        LockBtn,
    }
}
