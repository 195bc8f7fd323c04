namespace MyEnum
{
    public enum ActiveSceneType
    {
        LobbyScene,
    }
}
