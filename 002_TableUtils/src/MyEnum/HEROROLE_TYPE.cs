namespace MyEnum
{
    public enum HEROROLE_TYPE
    {
        Attacker,
        Defender,
        Supporter,
        God,
    }
}
