namespace MyEnum
{
    public enum HEROROLE_TYPE
    {
    }
}
