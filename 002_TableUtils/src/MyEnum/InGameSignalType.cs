namespace MyEnum
{
    public enum InGameSignalType
    {
    }
}
