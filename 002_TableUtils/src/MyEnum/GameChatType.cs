namespace MyEnum
{
    public enum GameChatType
    {
        InGameSignal,
    }
}
