namespace MyEnum
{
    public enum ChatTabType
    {
        Guild,
    }
}
