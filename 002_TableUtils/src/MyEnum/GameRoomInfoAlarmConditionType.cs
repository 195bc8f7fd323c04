namespace MyEnum
{
    public enum GameRoomInfoAlarmConditionType
    {
    }
}
