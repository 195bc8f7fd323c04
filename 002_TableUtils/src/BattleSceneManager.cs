using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using BestHTTP;
using SimpleJSON;
using UniRx;

public class BattleSceneManager : MonoBehaviourSingleton<BattleSceneManager>
{
    public delegate void SetStage_Delegate(JSONNode stageData);
    public delegate void UIShow_Delegate(bool bShow);

    public static event Action GoToNextWaveStart_Handler;
    public static event Action GoToNextWaveEnd_Handler;
    public static event SetStage_Delegate StartSetStage_Handler;
    public static event SetStage_Delegate CompleteSetStage_Handler;
    public static event UIShow_Delegate UIShow_Handler;

    public MyEnum.GAME_MODE GameMode { get; private set; }
    public string MyTeam { get; private set; }
    public bool IsMyTeam_LeftSide { get { return MyTeam == "A"; } }
    public List<string> MyTeamNicknames { get; private set; }
    public List<string> EnemyTeamNicknames { get; private set; }
    public bool AllEnemyIsAi { get; private set; }
    public ReactiveProperty<double> PlayTime = new ReactiveProperty<double>(0);

    private readonly Dictionary<string, Hero> _fieldHeroes = new Dictionary<string, Hero>();
    private JSONNode _jStages;
    private int _wave;
    private bool _bReplay;

    protected override void Awake()
    {
        base.Awake();
        Hero.PositionChangedHandler += OnHeroPositionChanged;
    }

    protected override void OnDestroy()
    {
        Hero.PositionChangedHandler -= OnHeroPositionChanged;
        base.OnDestroy();
    }

    private void Update()
    {
        PlayTime.Value += Time.deltaTime;
    }

    // 영웅이 자리를 옮기면 필드 정보를 갱신 (pos 가 비었으면 필드에서 빠짐)
    private void OnHeroPositionChanged(Hero hero, string pos)
    {
        foreach (string key in _fieldHeroes.Where(pair => pair.Value == hero).Select(pair => pair.Key).ToList())
            _fieldHeroes.Remove(key);
        if (string.IsNullOrEmpty(pos) == false)
            _fieldHeroes[pos] = hero;
    }

    // 모드의 서버 경로: GuildWar, "end" -> /guild-war/end
    public static string GetRoute(MyEnum.GAME_MODE gameMode, string action)
    {
        return "/" + Regex.Replace(gameMode.ToString(), "(?<!^)([A-Z])", "-$1").ToLower() + "/" + action;
    }

    // data: { Stages: [ { UserA: { Nickname, IsAi, Heroes: [ { Id, Index, Level, Hp, MaxHp, Position(열) } ] }, UserB: {...} } ... ], MicroCmds: [...] }
    // 전투 화면을 열고, 화면의 부품들이 준비된 다음 프레임에 첫 스테이지를 세워 진행한다. 리플레이는 결과를 받지 않는다
    public void StartBattle(MyEnum.GAME_MODE gameMode, JSONNode data, bool bReplay = false)
    {
        GameMode = gameMode;
        _jStages = data["Stages"];
        _wave = 0;
        _bReplay = bReplay;
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();   // 씬이 바뀌면 로비의 팝업들은 닫힌다
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.BattlePlay);
        StartCoroutine(Play(data["MicroCmds"]));
    }

    IEnumerator Play(JSONNode jMicroCmds)
    {
        yield return null;
        PlayTime.Value = 0;
        SetStage(_jStages[0]);
        MonoBehaviourSingleton<BattleProgressManager>.Instance.Play(jMicroCmds);
    }

    public void GoToNextWave()
    {
        if (GoToNextWaveStart_Handler != null) GoToNextWaveStart_Handler();
        SetStage(_jStages[++_wave]);
        if (GoToNextWaveEnd_Handler != null) GoToNextWaveEnd_Handler();
    }

    void SetStage(JSONNode stageData)
    {
        foreach (Hero hero in _fieldHeroes.Values)
            Destroy(hero.gameObject);
        _fieldHeroes.Clear();
        if (StartSetStage_Handler != null) StartSetStage_Handler(stageData);

        MyTeam = stageData["UserB"]["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value ? "B" : "A";
        string enemyTeam = MyTeam == "A" ? "B" : "A";
        MyTeamNicknames = new List<string> { stageData["User" + MyTeam]["Nickname"].Value };
        EnemyTeamNicknames = new List<string> { stageData["User" + enemyTeam]["Nickname"].Value };
        AllEnemyIsAi = stageData["User" + enemyTeam]["IsAi"].AsBool;

        BattleMap battleMap = MonoBehaviourSingleton<BattleMap>.Instance;
        foreach (string team in new[] { "A", "B" })
        {
            foreach (JSONNode jHero in stageData["User" + team]["Heroes"].Childs)
            {
                Hero hero = Instantiate(battleMap.HeroPrefab, battleMap.transform);
                hero.Init(jHero, team == MyTeam ? MyEnum.ALLIANCE_TYPE.ME : MyEnum.ALLIANCE_TYPE.ENEMY, team + jHero["Position"].Value);
                hero.SetPosition(hero.CurrentPos);
            }
        }

        if (CompleteSetStage_Handler != null) CompleteSetStage_Handler(stageData);
        ShowGodHeroes();
        if (UIShow_Handler != null) UIShow_Handler(true);
    }

    // 신(RoleType God) 영웅은 영웅 바 대신 그 편(왼쪽이 A 팀)의 GodHeroes 에 보인다. GodHeroes 가 스테이지를 세우며 모두 감춘 다음에 보인다
    void ShowGodHeroes()
    {
        foreach (GodHeroes godHeroes in MonoBehaviourSingleton<Battle_Panel_Play>.Instance.GetComponentsInChildren<GodHeroes>(true))
        {
            List<Hero> gods = _fieldHeroes.Values.Where(hero => hero.IsGod && hero.CurrentPos.StartsWith(godHeroes._isLeftSide ? "A" : "B")).ToList();
            for (int i = 0; i < gods.Count && i < godHeroes._godHeroes.Length; ++i)
            {
                godHeroes._godHeroes[i].gameObject.SetActive(true);
                godHeroes._godHeroes[i].Init(gods[i]);
            }
        }
    }

    // 마지막 명령: 승패를 알리고 모드의 결과(보상)를 받아 결과 화면에 보인다. 결과는 로비의 모드 화면들이 읽도록 남긴다
    public void EndBattle(bool win)
    {
        MonoBehaviourSingleton<Battle_Panel_Play>.Instance.ShowEffectMessage(win ? "{BattleResult_Win}" : "{BattleResult_Lose}", 2f);
        if (_bReplay)
            return;
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(GetRoute(GameMode, "end"), HTTPMethods.Post).TakeUntilDestroy(this).Subscribe(result =>
        {
            if (GameMode == MyEnum.GAME_MODE.Skirmish)
                MonoBehaviourSingleton<MyAccountInfo>.Instance.LastSkirmishGameResult = result;
            LoadScene.SetLastGameResultData(GameMode, result);
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.BattleResult, null, result);
        }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    // 전투 씬을 닫고 로비로: 전투 화면들이 사라지고, 승리 팝업이 있는 모드의 화면이 결과를 보인다
    public void ExitBattle()
    {
        MonoBehaviourSingleton<BattleProgressManager>.Instance.Play(new JSONArray());
        PanelLayerManager panelLayer = MonoBehaviourSingleton<PanelLayerManager>.Instance;
        if (Battle_Panel_Result.IsCreated()) { panelLayer.RemovePanel(Battle_Panel_Result.Instance.gameObject); Destroy(Battle_Panel_Result.Instance.gameObject); }
        if (Battle_Panel_Play.IsCreated()) { panelLayer.RemovePanel(Battle_Panel_Play.Instance.gameObject); Destroy(Battle_Panel_Play.Instance.gameObject); }
        if (GameMode == MyEnum.GAME_MODE.Skirmish && SkirmishPanel.IsCreated())
            SkirmishPanel.Instance.CheckResultPopup();
        if (GameMode == MyEnum.GAME_MODE.GuildWar && GuildWarMapPanel.IsCreated())
            GuildWarMapPanel.Instance.Init();
    }

    public Hero GetFieldHero(string pos, bool aliveOnly)
    {
        Hero hero;
        if (_fieldHeroes.TryGetValue(pos, out hero) == false || (aliveOnly && hero.Death))
            return null;
        return hero;
    }

    public Hero GetFieldHeroById(string heroId)
    {
        return _fieldHeroes.Values.FirstOrDefault(hero => hero.HeroId == heroId);
    }

    public List<Hero> GetEnemyTeamHeroes()
    {
        return _fieldHeroes.Values.Where(hero => Util.IsMyTeam(hero.Alliance) == false).ToList();
    }
}
