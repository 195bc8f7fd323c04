using UniRx;
using SimpleJSON;

// 현재 게임 방 정보: 서버가 매치를 만들면 그 응답으로 채워지고, 그 방의 전투가 시작된다.
public class MyRoomInfo : MonoBehaviourSingleton<MyRoomInfo>
{
    public MyEnum.GAME_MODE GameMode { get; private set; }
    public bool MoreThanOneAllyIsUser { get; private set; }
    public string CurrentPveGameIndex { get; private set; }
    public JSONNode RoomData { get; private set; }

    protected override bool DontDestroy { get { return true; } }

    public void OnStartMatchSuccess(JSONNode jData)
    {
        RoomData = jData;
        MyEnum.GAME_MODE gameMode;
        if (System.Enum.TryParse(jData["GameMode"].Value, out gameMode))
            GameMode = gameMode;
        int userAllies = 0;
        foreach (JSONNode ally in jData["Allies"].Childs)
            if (!ally["IsAi"].AsBool)
                ++userAllies;
        MoreThanOneAllyIsUser = userAllies > 1;
        if (jData.ContainsKey("PveGameIndex"))
            SetCurrentPveGameIndex(jData["PveGameIndex"].Value);
        MonoBehaviourSingleton<BattleSceneManager>.Instance.StartBattle(GameMode, jData);
    }

    public void SetCurrentPveGameIndex(string pveGameIndex)
    {
        CurrentPveGameIndex = pveGameIndex;
    }

    // 끊긴 게임에 다시 들어간다: 서버의 현재 방 정보를 다시 받는다.
    public void RejoinRoom()
    {
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/game/rejoin", BestHTTP.HTTPMethods.Post)
            .Subscribe(OnStartMatchSuccess, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }
}
