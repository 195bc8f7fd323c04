namespace MyEnum
{
    public enum ChatTabType
    {
        Public,
        Guild,
    }
}
