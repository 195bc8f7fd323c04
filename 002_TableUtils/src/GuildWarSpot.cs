/*
 * Shows one guild war map spot and opens the spot info panel when it is clicked. Init stores the
 * spot's server entry and its type row from the table, then SetSpotData sets the owner and current
 * data. UpdateUI then rebuilds the invasion text, boss mark, style, shield and gauge separators
 * from the defence teams that GuildWarManager keeps under the spot number string. Init must run
 * first, because UpdateUI and UpdateStyle read SpotNumberAsString and GuildWarSpotTypeInfo, which
 * Init sets. While a shield lasts, a 10-second timer held in _disposable refreshes it; the
 * Set...State methods set the flags that GetInfoText later reads.
 */
using SimpleJSON;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarSpot : MonoBehaviour
{
    /// <summary>
    /// The count of defence teams at this spot; it sets the gauge background (gray at zero) and how
    /// many gauge separators are shown.
    /// </summary>
    public int DefenceTeamsCount { get; private set; }
    public bool IsBoss { get; private set; }

    public ExtendButton Button = null;
    public Image BuildingImage = null;
    public Image AttackImage = null;
    public Image IsolateImage = null;
    public CustomText InvasionText = null;

    public GameObject ShieldContainer = null;
    public CustomText ShieldText = null;
    public Image ShieldImage = null;

    public GameObject SpotNumberAndGaugeContainer = null;
    public Image BuildingIconImage = null;
    public Image GaugeBgImage = null;
    public CustomText SpotNumberText = null;
    public HorizontalLayoutGroup GaugeSeparateLayout = null;
    public Image GaugeSeparatorImagePrefab = null;

    public Image BossImage = null;

    [HideInInspector]
    public MyEnum.GuildWarTeamType GuildWarTeamTypeForOwner;
    [HideInInspector]
    public MyEnum.GuildWarTeamType GuildWarTeamTypeForStyle;

    [HideInInspector]
    public int SpotNumber;
    [HideInInspector]
    public string SpotNumberAsString;
    [HideInInspector]
    public MyEnum.GuildWarSpotType GuildWarSpotType;

    [HideInInspector]
    public bool IsShield;
    [HideInInspector]
    public bool Attackable;
    [HideInInspector]
    public bool IsIsolated;

    public JSONNode GuildWarSpotInfo; // 서버에서 받아온 GuildWarSpots의 Item 정보.
    public JSONNode GuildWarSpotTypeInfo; // GuildWarSpot.json의 Item 정보.
    public JSONNode SpotData;

    public bool Enable;

    /// <summary>
    /// Holds only the shield refresh timer, so clearing it stops that timer and leaves the click
    /// subscription, which is tied to this object instead, in place.
    /// </summary>
    private CompositeDisposable _disposable = new CompositeDisposable();

    private void Awake()
    {
        // The subscription lives until the object is destroyed; a basement owned by the other team
        // only shows a message and never opens the panel.
        Button.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // 적 기지는 조사하지 못함.
                if (GuildWarTeamTypeForOwner == GuildWarManager.Instance.OtherGuildWarTeamType &&
                    GuildWarSpotType == MyEnum.GuildWarSpotType.Basement)
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_CantSeeOppenent'sBasement");
                    return;
                }

                // The panel is filled with this spot only in the callback, which runs once the
                // panel is shown.
                MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(
                    MyEnum.PanelType.GuildWarSpotInfo,
                    () =>
                    {
                        MonoBehaviourSingleton<GuildWarSpotInfoPanel>.Instance.InitByGuildWarSpot(this);
                    });

            })
            .AddTo(this);
    }

    /// <summary>
    /// Resets to an empty spot; with DefenceTeamsCount at zero, UpdateSeparateGauge hides every
    /// existing separator.
    /// </summary>
    public void ClearSpotData()
    {
        SpotData = null;
        DefenceTeamsCount = 0;

        UpdateSeparateGauge();

        Enable = false;

        IsBoss = false;

        AttackImage.SetActive(false);
        ShieldContainer.SetActive(false);
        InvasionText.SetActive(false);
        BossImage.SetActive(false);
    }

    public void Init(JSONNode jGuildWarSpotInfo, MyEnum.GuildWarTeamType guildWarTeamTypeForStyle, string spotNumberForStyle)
    {
        GuildWarSpotInfo = jGuildWarSpotInfo;
        GuildWarTeamTypeForStyle = guildWarTeamTypeForStyle;

        var guildWarSpotType = GuildWarSpotInfo["Type"].Value;
        GuildWarSpotTypeInfo = TableUtils.Tables.GuildWarSpotTypeInfo.Get(guildWarSpotType);

        this.GuildWarSpotType = ConstVar.GuildWarSpotTypes_ByString[guildWarSpotType];

        SpotNumber = GuildWarSpotInfo["SpotNumber"].AsInt;
        // The string form is the key that UpdateUI uses to look up the defence teams for this
        // spot.
        SpotNumberAsString = GuildWarSpotInfo["SpotNumber"].Value;

        SpotNumberText.text = spotNumberForStyle;

        UpdateStyle();

        // Basements show neither number nor gauge, and UpdateSeparateGauge also returns early for
        // them.
        SpotNumberAndGaugeContainer.SetActive(GuildWarSpotType != MyEnum.GuildWarSpotType.Basement);
    }

    public void SetSpotData(JSONNode jSpotData, MyEnum.GuildWarTeamType guildWarTeamTypeForOwner, MyEnum.GuildWarTeamType guildWarTeamTypeForStyle)
    {
        this.SpotData = jSpotData;
        GuildWarTeamTypeForOwner = guildWarTeamTypeForOwner;
        GuildWarTeamTypeForStyle = guildWarTeamTypeForStyle;

        var spotNumber = jSpotData["SpotNumber"].Value;
        // The count is stored before UpdateUI so that UpdateStyle and UpdateSeparateGauge see the
        // new value.
        var defenceTeams = GuildWarManager.Instance.DefenceTeams_BySpotNUmber[spotNumber];
        DefenceTeamsCount = defenceTeams.Count;

        UpdateUI();
    }

    private void UpdateUI()
    {
        var defenceTeams = GuildWarManager.Instance.DefenceTeams_BySpotNUmber[SpotNumberAsString];

        var invasionCount = 0;
        // The default value is never shown, because it is used only when invasionCount is above
        // zero, and each invasion overwrites it; it ends up as the team of the last invaded
        // defence team in iteration order.
        var attackerTeamTypeForFirstInvasion = MyEnum.GuildWarTeamType.A;

        this.IsBoss = false;

        foreach (var defenceTeam in defenceTeams)
        {
            // An empty attacker nickname means that defence team is not under attack.
            var attackerUserName = defenceTeam["Attacker"]["Nickname"].Value;

            if (string.IsNullOrEmpty(attackerUserName) == false)
            {
                invasionCount += 1;
                attackerTeamTypeForFirstInvasion = GuildWarManager.Instance.GuildWarTeamTypes_ByNickname[defenceTeam["Attacker"]["Nickname"].Value];
            }

            // A single boss defender is enough to mark the whole spot as a boss spot.
            if (defenceTeam["DefenderType"].Value == "Boss")
            {
                this.IsBoss = true;
            }
        }

        if (invasionCount == 0)
        {
            InvasionText.SetActive(false);
        }
        else
        {
            // Invasions are shown as ally or enemy by that one attacker team, with the count
            // passed in; for example, two attacked teams show 2.
            if (attackerTeamTypeForFirstInvasion == GuildWarManager.Instance.MyGuildWarTeamType)
                InvasionText.SetText("{GuildWar_InvasionOfAlly}", invasionCount);
            else
                InvasionText.SetText("{GuildWar_InvasionOfEnemy}", invasionCount);
            InvasionText.SetActive(true);

            // The colour comes from the style that this attacker team maps to from our own team's
            // side.
            var teamColor = ConstVar.GuildWarTeamColor[(int)ConstVar.GuildWarTeamTypesForStyle[GuildWarManager.Instance.MyGuildWarTeamType][attackerTeamTypeForFirstInvasion]];
            InvasionText.color = teamColor;
        }

        BossImage.SetActive(IsBoss);

        UpdateStyle();

        UpdateShield();

        // Clearing first means repeated UpdateUI calls never stack several refresh timers.
        _disposable.Clear();

        if (IsShield)
        {
            // Refreshes the shield countdown every 10 seconds; the timer stops when the object is
            // disabled or destroyed, or when UpdateShield sees the shield end.
            Observable.Interval(TimeSpan.FromSeconds(10))
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    UpdateShield();
                }).AddTo(this).AddTo(_disposable);
        }

        UpdateSeparateGauge();
    }

    private void UpdateStyle()
    {
        // The sprite name is the table's image name joined by an underscore to the style team's
        // string.
        string buildingImagePath = ResourceManager.GetGuildWarImagePath(string.Format("{0}_{1}", GuildWarSpotTypeInfo["BuildingImage"].Value, ConstVar.GuildWarTeamTypes_AsString[(int)GuildWarTeamTypeForStyle]));
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(buildingImagePath, BuildingImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

        string iconImagePath = ResourceManager.GetGuildWarImagePath(string.Format("{0}_{1}", GuildWarSpotTypeInfo["IconImage"].Value, ConstVar.GuildWarTeamTypes_AsString[(int)GuildWarTeamTypeForStyle]));
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(iconImagePath, BuildingIconImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

        var gaugeColor = ConstVar.GuildWarTeamColor[(int)GuildWarTeamTypeForStyle];
        BuildingIconImage.color = gaugeColor;
        // A spot with no defence teams gets a gray gauge background and not the team colour.
        if (DefenceTeamsCount == 0)
            GaugeBgImage.color = UnityEngine.Color.gray;
        else
            GaugeBgImage.color = gaugeColor;
    }

    private void UpdateShield()
    {
        TimeSpan leftTimeToShieldEnd = GetLeftTimeToShieldEnd();
        // The shield holds while time left is zero or more; for example, a 5-minute shield
        // occupied 3 minutes ago has 2 minutes left, but after 6 minutes it has minus 1 and is
        // gone.
        IsShield = leftTimeToShieldEnd.TotalSeconds >= 0;

        ShieldContainer.SetActive(IsShield);
        if (IsShield)
        {
            if (GuildWarTeamTypeForOwner == GuildWarManager.Instance.MyGuildWarTeamType)
                ShieldText.SetText("{GuildWar_OccupyingOfAlly}", TimeManager.GetLeftTimeInFormat(leftTimeToShieldEnd, true));
            else
                ShieldText.SetText("{GuildWar_OccupyingOfEnemy}", TimeManager.GetLeftTimeInFormat(leftTimeToShieldEnd, true));
        }
        else
        {
            // Stops its own refresh timer from inside the timer callback once the shield has
            // ended.
            _disposable.Clear();
        }
    }

    /// <summary>
    /// Time left is the table's shield duration minus the time passed since OccupiedAt, so it needs
    /// both SpotData and GuildWarSpotInfo to be set; the result goes below zero after the shield
    /// ends.
    /// </summary>
    public TimeSpan GetLeftTimeToShieldEnd()
    {
        // OccupiedAt => 점령 시간.
        TimeSpan passedTimeSinceOccupied = TimeManager.GetLeftServerTimeTo(SpotData["OccupiedAt"].Value).Negate();

        // 서버에서는 5분으로 저장되어 있지만, 클라에서는 4, 5, 6 다를 수 있으니 클라에서 지정한 Shield 유지시간을 사용.
        TimeSpan shieldDuration = TableUtils.Tables.GuildWarSpotTypeInfo.GetShieldDurationMinutes(GuildWarSpotInfo["Type"].Value);

        TimeSpan leftTimeToShieldEnd = shieldDuration - passedTimeSinceOccupied;

        return leftTimeToShieldEnd;
    }

    /// <summary>
    /// Default state: enabled, not attackable, not isolated.
    /// </summary>
    public void ClearState()
    {
        SetEnableState(true);
        SetAttattackableState(false);
        SetIsolateState(false);
    }

    public void SetEnableState(bool enable)
    {
        this.Enable = enable;

        // A disabled spot is shown by tinting its building gray.
        BuildingImage.color = enable ? UnityEngine.Color.white : UnityEngine.Color.gray;
    }

    public void SetAttattackableState(bool attackable)
    {
        this.Attackable = attackable;

        AttackImage.SetActive(attackable);
    }

    public void SetIsolateState(bool isIsolated)
    {
        this.IsIsolated = isIsolated;

        IsolateImage.SetActive(isIsolated);
    }

    /// <summary>
    /// Spreads separators evenly over the gauge: spacing is (layout width − separator width) / team
    /// count, so a 200-wide layout, 2-wide separator and 3 teams give spacing 66 and 2 separators.
    /// </summary>
    private void UpdateSeparateGauge()
    {
        if (GuildWarSpotType == MyEnum.GuildWarSpotType.Basement)
            return;
        var layoutRectTransform = GaugeSeparateLayout.GetComponent<RectTransform>();
        var separatorRectTransform = GaugeSeparatorImagePrefab.GetComponent<RectTransform>();
        GaugeSeparateLayout.spacing = Util.SafeDivision(layoutRectTransform.GetWidth() - separatorRectTransform.GetWidth(), DefenceTeamsCount);

        var separatorCount = Mathf.Max(DefenceTeamsCount - 1, 0);
        var currentCount = GaugeSeparateLayout.transform.childCount;

        // Loops over the larger count, so missing separators are created and surplus ones are
        // hidden but not destroyed, for reuse.
        for (int i = 0; i < Mathf.Max(separatorCount, currentCount); ++i)
        {
            Transform displayItem = null;
            if (i >= currentCount)
                displayItem = Instantiate(GaugeSeparatorImagePrefab, GaugeSeparateLayout.transform).transform;
            else
                displayItem = GaugeSeparateLayout.transform.GetChild(i);

            displayItem.SetActive(i < separatorCount);
        }
    }

    /// <summary>
    /// Picks the message from ownership and the flags set earlier; an own spot that is not
    /// isolated, or an enemy spot that is attackable and not isolated, returns an empty string.
    /// </summary>
    public string GetInfoText()
    {
        if (GuildWarManager.Instance.MyGuildWarTeamType == GuildWarTeamTypeForOwner)
        {
            if (IsIsolated)
            {
                return Util.FormatTranslationString("GuildWarSpotInfoText_MyTeam_Isolated");
            }
        }
        else
        {
            if (Attackable == false)
            {
                if (IsShield)
                {
                    return Util.FormatTranslationString("GuildWarSpotInfoText_Enemy_Shield");
                }
                else
                {
                    return Util.FormatTranslationString("GuildWarSpotInfoText_Enemy_NotFoundPath");
                }
            }
            else
            {
                if (IsIsolated)
                {
                    return Util.FormatTranslationString("GuildWarDisableAttackSpot_Shield_Message");
                }
            }
        }

        return string.Empty;
    }
}
