namespace MyEnum
{
    public enum RESOURCE_GROUP
    {
        NONE,
        USE_ALWAYS,
        USE_INSTANT,
    }
}
