using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;
using BestHTTP;

public class GameReadyPanel : MonoBehaviourSingleton<GameReadyPanel>
{
    public class SelectedHeroList
    {
        public readonly List<HeroData> Heroes = new List<HeroData>();
        public ReactiveProperty<int> TotalHeroCount = new ReactiveProperty<int>(0);

        public int MyHeroCount { get { return Heroes.Count; } }

        public bool IsHeroIndexExist(string heroIndex)
        {
            return Heroes.Exists(hero => hero.HeroIndex == heroIndex);
        }

        public void Set(HeroData heroData, bool select)
        {
            if (select) Heroes.Add(heroData); else Heroes.Remove(heroData);
            TotalHeroCount.Value = Heroes.Count;
        }
    }

    public GameReadyHeroIcon GameReadyHeroIconPrefab;
    public Transform HeroListContainer;
    public Transform SelectedHeroContainer;
    public ExtendButton GameStartButton_;

    [HideInInspector] public MyEnum.GAME_MODE GameMode;
    [HideInInspector] public MyEnum.HEROROLE_TYPE MagicTowerBannedHeroRoleType;
    [HideInInspector] public List<string> UsedHeroIndicesInOtherTeam_ForCastle = new List<string>();
    public ReactiveProperty<MyEnum.HEROSORT_TYPE> CurrentSortType = new ReactiveProperty<MyEnum.HEROSORT_TYPE>(MyEnum.HEROSORT_TYPE.CombatPowerDown);
    public SelectedHeroList SelectedHeroList_ = new SelectedHeroList();
    public int MaxSelectedHeroCount = 5;
    public int MaxMyHeroCount = 5;

    private JSONNode _jGameInfo = new JSONClass();
    private readonly List<GameReadyHeroIcon> _heroIcons = new List<GameReadyHeroIcon>();

    protected override void Awake()
    {
        base.Awake();
        GameStartButton_.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => OnClickGameStart());
    }

    // param: Skirmish { rank, combatPower, nickname, level, icon }, Friend { FriendModeType, friendInfo }, 그 외 { JSONNode gameInfo }
    public void Init(MyEnum.GAME_MODE gameMode, LoadScene.LastSceneData lastSceneData, params object[] param)
    {
        GameMode = gameMode;
        _jGameInfo = new JSONClass();
        if (gameMode == MyEnum.GAME_MODE.Skirmish)
        {
            _jGameInfo["Rank"].AsInt = (int)param[0];
            _jGameInfo["Nickname"] = (string)param[2];
        }
        else if (gameMode == MyEnum.GAME_MODE.Friend)
        {
            _jGameInfo["FriendModeType"] = param[0].ToString();
            _jGameInfo["Nickname"] = ((JSONNode)param[1])["Nickname"].Value;
        }
        else if (param.Length > 0 && param[0] is JSONNode)
        {
            _jGameInfo = (JSONNode)param[0];
        }

        if (gameMode == MyEnum.GAME_MODE.MagicTower)
            MagicTowerBannedHeroRoleType = (MyEnum.HEROROLE_TYPE)Enum.Parse(typeof(MyEnum.HEROROLE_TYPE), _jGameInfo["BannedHeroRoleType"].Value);
        UsedHeroIndicesInOtherTeam_ForCastle = _jGameInfo["UsedHeroIndicesInOtherTeam"].Childs.Select(j => j.Value).ToList();

        SelectedHeroList_.Heroes.Clear();
        SelectedHeroList_.TotalHeroCount.Value = 0;
        UpdateHeroList();
    }

    void UpdateHeroList()
    {
        foreach (var icon in _heroIcons)
            Destroy(icon.gameObject);
        _heroIcons.Clear();

        foreach (HeroData heroData in MyAccountInfo.Instance.GetAllHeroDataByUnitType(MyEnum.UnitType.Hero).OrderByDescending(hero => hero.GetCombatPower()))
        {
            GameReadyHeroIcon icon = Instantiate(GameReadyHeroIconPrefab, HeroListContainer);
            icon.SetData(GameReadyHeroIcon.IconLocation.HeroList, heroData);
            icon.UpdateDisplayedItem();
            icon.Button.OnClickAsObservable().TakeUntilDestroy(icon).Subscribe(_ => OnClickHeroIcon(icon));
            _heroIcons.Add(icon);
        }
    }

    void OnClickHeroIcon(GameReadyHeroIcon icon)
    {
        bool select = icon.IconLocation_ == GameReadyHeroIcon.IconLocation.HeroList;
        if (select && icon.IsSelectable() == false)
            return;

        icon.IconLocation_ = select ? GameReadyHeroIcon.IconLocation.SelectedList : GameReadyHeroIcon.IconLocation.HeroList;
        icon.transform.SetParent(select ? SelectedHeroContainer : HeroListContainer);
        SelectedHeroList_.Set(icon.HeroData, select);
        if (select) icon.SelectThisHero(); else icon.UnselectThisHero();
    }

    public float GetJungleFitHeroCombatPowerMultiplyRate(string heroIndex)
    {
        JSONNode jJungleMap = TableUtils.Tables.JungleMapInfo.Get(GetJungleMapIndex());
        bool isFitHero = jJungleMap["FitHeroIndices"].Childs.Any(j => j.Value == heroIndex);
        return isFitHero ? jJungleMap["FitHeroCombatPowerMultiplyRate"].AsFloat : 1f;
    }

    public bool IsJungleHeroIdsInOtherTeam(string heroId)
    {
        return _jGameInfo["HeroIdsInOtherTeam"].Childs.Any(j => j.Value == heroId);
    }

    public string GetJungleMapIndex()
    {
        return _jGameInfo["JungleMapIndex"].Value;
    }

    // 정글은 맵이 요구하는 승급 단계의 영웅들로 팀을 채워야 함. 더 추가할 수 없으면 -1
    public int GetMinimumRequiredHeroPromotionGradeToAdd()
    {
        if (GameMode != MyEnum.GAME_MODE.Jungle)
            return 0;

        List<int> required = TableUtils.Tables.JungleMapInfo.Get(GetJungleMapIndex())["RequiredHeroPromotionGrade"].Childs.Select(j => j.AsInt).OrderByDescending(grade => grade).ToList();
        foreach (HeroData heroData in SelectedHeroList_.Heroes.OrderByDescending(hero => hero.PromotionGrade.Value))
        {
            int index = required.FindIndex(grade => grade <= heroData.PromotionGrade.Value);
            if (index >= 0) required.RemoveAt(index);
        }
        return required.Count == 0 ? -1 : required.Min();
    }

    JSONArray GetSelectedHeroesJson()
    {
        JSONArray jHeroes = new JSONArray();
        for (int i = 0; i < SelectedHeroList_.Heroes.Count; ++i)
        {
            JSONNode jHero = new JSONClass();
            jHero["Id"] = SelectedHeroList_.Heroes[i].HeroId;
            jHero["Position"].AsInt = i;
            jHeroes.Add(jHero);
        }
        return jHeroes;
    }

    void OnClickGameStart()
    {
        if (SelectedHeroList_.TotalHeroCount.Value == 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GameReady_NoSelectedHero");
            return;
        }

        JSONNode jParams = JSON.Parse(_jGameInfo.ToString());
        jParams["Heroes"] = GetSelectedHeroesJson();
        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(BattleSceneManager.GetRoute(GameMode, "start"), HTTPMethods.Post, jParams).TakeUntilDestroy(this).Subscribe(data =>
        {
            LoadScene.SetLastGameData(GameMode, _jGameInfo);
            MonoBehaviourSingleton<MyRoomInfo>.Instance.OnStartMatchSuccess(data);
        }, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
    }

    public void OnClickClearTicketStart(int count)
    {
        JSONNode jTicket = MyAccountInfo.Instance.GetInventoryProductByIndex("ClearTicket", "CampaignTicket");
        if (jTicket == null || jTicket["Count"].AsInt <= 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_USER_NotFoundClearTicket");
            return;
        }

        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ClearCampaign_AsObservable(_jGameInfo["Difficulty"].Value, _jGameInfo["Act"].AsInt, _jGameInfo["Step"].AsInt,
            GetSelectedHeroesJson(), jTicket["Id"], Math.Min(count, jTicket["Count"].AsInt)).TakeUntilDestroy(this).Subscribe(data =>
            {
                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("BackgroundPlayRewardPopup", string.Empty, new object[] { data });
            });
    }
}
