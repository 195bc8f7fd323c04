using SimpleJSON;
using UniRx;

public class LoadScene
{
    public enum LAST_SCENE
    {
        NONE,
        HeroManage,
        SummonTemple,
        AllEquipment,
    }

    public struct LastSceneData
    {
        public LAST_SCENE _lastScene;
        public object[] _sceneData;
    }

    public struct LastGameData
    {
        public MyEnum.GAME_MODE _gameMode;
        public JSONNode _gameInfo;
        public bool _bRetry;
        public bool _bNext;
    }

    public struct LastGameResultData_
    {
        public MyEnum.GAME_MODE gameMode;
        public JSONNode data;
    }

    public static ReactiveProperty<MyEnum.ActiveSceneType> CurrentActiveSceneType = new ReactiveProperty<MyEnum.ActiveSceneType>(MyEnum.ActiveSceneType.LobbyScene);

    public static LastSceneData _lastSceneData;
    public static LastGameData _lastGameData;
    public static LastGameResultData_ _lastGameResultData;

    public static void SetLastSceneData(LAST_SCENE lastScene, params object[] sceneData)
    {
        _lastSceneData = new LastSceneData { _lastScene = lastScene, _sceneData = sceneData };
    }

    public static void SetLastGameData(MyEnum.GAME_MODE gameMode, JSONNode gameInfo)
    {
        _lastGameData = new LastGameData { _gameMode = gameMode, _gameInfo = gameInfo };
    }

    public static bool GetAndClearLastGameData(MyEnum.GAME_MODE gameMode, ref LastGameData lastGameData)
    {
        if (_lastGameData._gameInfo == null || _lastGameData._gameMode != gameMode)
            return false;
        lastGameData = _lastGameData;
        _lastGameData = default(LastGameData);
        return true;
    }

    public static bool GetAndClearLastSceneData(LAST_SCENE lastScene, ref LastSceneData lastSceneData, ref LastGameData lastGameData)
    {
        if (_lastSceneData._lastScene != lastScene)
            return false;
        lastSceneData = _lastSceneData;
        lastGameData = _lastGameData;
        _lastSceneData = default(LastSceneData);
        _lastGameData = default(LastGameData);
        return true;
    }

    public static void SetLastGameResultData(MyEnum.GAME_MODE gameMode, JSONNode data)
    {
        _lastGameResultData = new LastGameResultData_ { gameMode = gameMode, data = data };
    }

    public static bool HasLastGameResultData(MyEnum.GAME_MODE gameMode)
    {
        return _lastGameResultData.data != null && _lastGameResultData.gameMode == gameMode;
    }

    public static LastGameResultData_ GetAndClearLastGameResultData(MyEnum.GAME_MODE gameMode)
    {
        var result = HasLastGameResultData(gameMode) ? _lastGameResultData : default(LastGameResultData_);
        _lastGameResultData = default(LastGameResultData_);
        return result;
    }
}
