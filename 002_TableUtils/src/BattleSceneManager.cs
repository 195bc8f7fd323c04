using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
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

    // data: { Stages: [ { UserA: { Nickname, IsAi }, UserB: {...} } ... ], MicroCmds: [...] }
    public void StartBattle(MyEnum.GAME_MODE gameMode, JSONNode data)
    {
        GameMode = gameMode;
        _jStages = data["Stages"];
        _wave = 0;
        SetStage(_jStages[0]);
        MonoBehaviourSingleton<BattleProgressManager>.Instance.Play(data["MicroCmds"]);
    }

    public void GoToNextWave()
    {
        if (GoToNextWaveStart_Handler != null) GoToNextWaveStart_Handler();
        _fieldHeroes.Clear();
        SetStage(_jStages[++_wave]);
        if (GoToNextWaveEnd_Handler != null) GoToNextWaveEnd_Handler();
    }

    void SetStage(JSONNode stageData)
    {
        if (StartSetStage_Handler != null) StartSetStage_Handler(stageData);

        MyTeam = stageData["UserB"]["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value ? "B" : "A";
        string enemyTeam = MyTeam == "A" ? "B" : "A";
        MyTeamNicknames = new List<string> { stageData["User" + MyTeam]["Nickname"].Value };
        EnemyTeamNicknames = new List<string> { stageData["User" + enemyTeam]["Nickname"].Value };
        AllEnemyIsAi = stageData["User" + enemyTeam]["IsAi"].AsBool;
        PlayTime.Value = 0;

        if (CompleteSetStage_Handler != null) CompleteSetStage_Handler(stageData);
        if (UIShow_Handler != null) UIShow_Handler(true);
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
