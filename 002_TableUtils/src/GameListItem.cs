using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 에피소드 화면의 스텝(게임) 목록 한 줄. 시작을 누르면 출전 준비 화면을 연다.
public class GameListItem : CustomLayoutItem
{
    public CustomText StepText;
    public CustomText NameText;
    public GameObject ClearedMark;
    public GameObject LockedCover;
    public ExtendButton StartButton;

    string _episodeIndex;
    MyEnum.EpisodeDifficultyType _episodeDifficulty;
    int _step;
    bool _bStepOut;

    protected override void Awake()
    {
        base.Awake();
        StartButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickStart());
    }

    public void InitEpisode(string episodeIndex, MyEnum.EpisodeDifficultyType episodeDifficulty, int step, string gameIndex, bool bStepRestrict, bool bStepOut)
    {
        _episodeIndex = episodeIndex;
        _episodeDifficulty = episodeDifficulty;
        _step = step;
        _bStepOut = bStepOut;

        StepText.text = step.ToString();
        NameText.text = TableUtils.Tables.PveGameInfo.Get(gameIndex)[Consts.Param.Name].Value;
        ClearedMark.SetActive(!bStepRestrict);
        LockedCover.SetActive(bStepOut);
        StartButton.interactable = !bStepOut;
    }

    public void OnClickStart()
    {
        if (_bStepOut)
            return;

        JSONClass jGameInfo = new JSONClass();
        jGameInfo[Consts.Param.Index] = _episodeIndex;
        jGameInfo[Consts.Param.Difficulty] = _episodeDifficulty.ToString();
        jGameInfo[Consts.Param.Step].AsInt = _step;

        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady, () =>
            MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Episode, default(LoadScene.LastSceneData), jGameInfo));
    }
}
