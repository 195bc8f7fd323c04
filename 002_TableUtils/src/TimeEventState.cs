using System;
using SimpleJSON;

public struct TimeEventState
{
    public JSONNode TimeEventData;
    public MyEnum.TimeEventStateType TimeEventStateType;
    public TimeSpan LeftTime;
}
