using System;
using SimpleJSON;

// 리플레이: 서버가 준 전투 기록 { RoomType, Stage(s), MicroCmds } 을 전투 화면에서 다시 재생한다.
public class MyReplayInfo : MonoBehaviourSingleton<MyReplayInfo>
{
    public JSONNode ReplayData { get; private set; }

    public void OnReplayResult(JSONNode data, bool bShowResult = true, string nickname = "")
    {
        ReplayData = data;
        JSONNode jBattle = new JSONClass();
        if (data.ContainsKey("Stages"))
            jBattle["Stages"] = data["Stages"];
        else
            jBattle["Stages"].Add(data["Stage"]);
        jBattle["MicroCmds"] = data["MicroCmds"];
        MonoBehaviourSingleton<BattleSceneManager>.Instance.StartBattle((MyEnum.GAME_MODE)Enum.Parse(typeof(MyEnum.GAME_MODE), data["RoomType"].Value), jBattle, true);
    }
}
