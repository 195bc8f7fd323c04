namespace MyEnum
{
    public enum GetAnnounceType
    {
        RandomBox,
    }
}
