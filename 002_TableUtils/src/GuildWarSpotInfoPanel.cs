/*
 * Shows the details of one guild war spot: the owning guild, the spot type and score rate, its
 * god, a countdown, its defence teams with a hero preview, and an attack button.
 * InitByGuildWarSpot stores the spot, subscribes to guild war state and data changes, and calls
 * UpdateUI, which rebuilds the whole panel on every change. Clicking a team item toggles the
 * selection, then refreshes the hero preview and the attack button. The button's interactable
 * state combines a state-based flag set in UpdateUI with the current selection. OnEnable closes
 * the panel when the guild war ends.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Assertions;
using System;
using System.Collections.Generic;
using UniRx;

public class GuildWarSpotInfoPanel : MonoBehaviourSingleton<GuildWarSpotInfoPanel>
{
    public GameObject GuildInfoConatiner = null;
    public PrefabAttacher GuildMarkIconAttacher = null;
    public CustomText GuildNameText = null;
    public Image BuildingIconImage = null;
    public CustomText SpotTypeNameText = null;
    public CustomText ScoreDescText = null;
    public DisplayedLayout GuildWarTeamDisplayedLayout = null;

    public GameObject LeftTimeContainer = null;
    public CustomText LeftTimeText = null;

    public GameObject HeroRenderTextureContainer = null;
    public GuildWarSpotRenderTexturePanel GuildWarSpotRenderTexturePanel = null;

    public GameObject GodInfoContainer = null;
    public PrefabAttacher GodIconAttacher = null;
    public CustomText GodSubNameText = null;
    public CustomText GodDescText = null;

    public ExtendButton AttackButton = null;

    public CustomText SpotInfoText = null;

    /// <summary>
    /// The spot on display. InitByGuildWarSpot must set it before UpdateUI runs, because UpdateUI
    /// dereferences it without a null check.
    /// </summary>
    private GuildWarSpot                _guildWarSpot;

    /// <summary>
    /// The selected defence team item, or null when none is selected. Items are recreated on each
    /// refresh, so UpdateUI carries the selection over by nickname and team number, not by
    /// reference.
    /// </summary>
    private GuildWarSpotTeamListItem    _selectedGuildWarTeamListItem;
    private List<GuildWarSpotTeamListItem> _guildWarSpotTeamListItems = new List<GuildWarSpotTeamListItem>();

    /// <summary>
    /// Holds the subscriptions made for the current spot. It is cleared on every
    /// InitByGuildWarSpot, so showing another spot does not stack state or data listeners.
    /// </summary>
    private CompositeDisposable     _disposable = new CompositeDisposable();
    /// <summary>
    /// Cleared at the start of every UpdateUI. It holds the per-second countdown timer and the
    /// guild info subscription, so each refresh replaces them instead of adding more.
    /// </summary>
    private CompositeDisposable     _disposableForLeftTime = new CompositeDisposable();

    /// <summary>
    /// The state-based part of the attack permission. Only the battle states in UpdateUI can set it
    /// true, and UpdateAttackButtonInteractable combines it with the selection.
    /// </summary>
    private bool                    _attackButtonInteractable;
    /// <summary>
    /// Set on each UpdateUI to true when the spot has no defence teams.
    /// </summary>
    private bool                    _isEmptyDefenceTeams;

    protected override void Awake()
    {
        base.Awake();

        // The click handler lives until this object is destroyed. It depends on the guild war
        // state at click time, not on the state from the last refresh.
        AttackButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                var guildWarState = GuildWarManager.Instance.GuildWarState.Value;

                switch(guildWarState.GuildWarStateType)
                {
                    // In these states a click does nothing.
                    case MyEnum.GuildWarStateType.Ready:
                    case MyEnum.GuildWarStateType.Prepare:
                    case MyEnum.GuildWarStateType.Match:
                    case MyEnum.GuildWarStateType.Reward:
                        break;

                    case MyEnum.GuildWarStateType.Break:
                        MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_AttackAlertMsgInHalfTime");
                        break;

                    case MyEnum.GuildWarStateType.FirstHalf:
                    case MyEnum.GuildWarStateType.SecondHalf:
                        {
                            // In the battle halves an attack needs a selected team. Without one,
                            // the click is ignored.
                            if (_selectedGuildWarTeamListItem == null)
                            {
                                return;
                            }

                            // The popup receives the spot and the selected team item as its
                            // arguments.
                            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(
                                "GuildWarAttackSelectTeamPopup",
                                "{GuildWarAttackSelectTeamPopup_Title}",
                                new object[] { _guildWarSpot, _selectedGuildWarTeamListItem });
                        }
                        break;
                }

            }).AddTo(this);
    }

    void OnEnable()
    {
        // Skip(1) drops the first value delivered, so only a later change can close the panel. The
        // subscription ends on disable and is made again on each OnEnable.
        GuildWarManager.Instance.GuildWarEnd
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(guildWarEnd =>
            {
                if (guildWarEnd)
                {
                    // Hides this panel and any popups, then tells the user the war has ended.
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(this.gameObject);
                    MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows(); // To make sure.

                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("GuildWar_GuildWarEndMessage");
                }
            }).AddTo(this);
    }

    public void InitByGuildWarSpot(GuildWarSpot guildWarSpot)
    {
        _guildWarSpot = guildWarSpot;
        // Clearing the selection here means UpdateUI has no previous team to restore, so a newly
        // shown spot starts with its first team selected.
        _selectedGuildWarTeamListItem = null;

        _disposable.Clear();

        // Skip(1) avoids an extra redraw on subscribe. The explicit UpdateUI call below does the
        // first draw.
        GuildWarManager.Instance.GuildWarState
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateUI();
            }).AddTo(this).AddTo(_disposable);

        GuildWarManager.Instance.GuildWarData
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateUI();
            }).AddTo(this).AddTo(_disposable);

        UpdateUI();
    }

    private void UpdateUI()
    {
        // Stops the previous countdown and guild info listener before new ones are created further
        // down.
        _disposableForLeftTime.Clear();

        // For save prev selected user item.
        string presentationUserNickname = string.Empty;
        // Remembers the old selection's identity. For example, if the team "A" with number 2 was
        // selected and still exists after the refresh, it is selected again.
        int presentationUserTeamNumber = 0;
        if (_selectedGuildWarTeamListItem != null && _selectedGuildWarTeamListItem.DefenceTeamData != null)
        {
            presentationUserNickname = _selectedGuildWarTeamListItem.DefenceTeamData["Nickname"].Value;
            presentationUserTeamNumber = _selectedGuildWarTeamListItem.DefenceTeamData["TeamNumber"].AsInt;
        }

        _selectedGuildWarTeamListItem = null;

        // These parts start hidden. Only the battle-state branch below shows them again.
        LeftTimeContainer.SetActive(false);

        GodInfoContainer.SetActive(false);

        AttackButton.SetActive(false);

        // Without spot data the refresh stops here. The hidden parts stay hidden and the team list
        // is not rebuilt.
        if (_guildWarSpot.SpotData == null)
        {
            return;
        }

        UpdateGuildInfo();
        UpdateSpotInfo();

        // Reset each refresh, so any state outside the battle phases leaves attacking disabled.
        _attackButtonInteractable = false;

        var guildWarState = GuildWarManager.Instance.GuildWarState.Value;
        switch (guildWarState.GuildWarStateType)
        {
            case MyEnum.GuildWarStateType.FirstHalf:
            case MyEnum.GuildWarStateType.Break:
            case MyEnum.GuildWarStateType.SecondHalf:
                {
                    UpdateGodInfo();

                    if (_guildWarSpot.IsShield)
                        UpdateLeftTimeToShieldEnd();
                    else
                        UpdateLeftTimeToBattleEnd();

                    // The button is shown only for spots that the player's own team doesn't own,
                    // and only to guild war members.
                    AttackButton.SetActive(_guildWarSpot.GuildWarTeamTypeForOwner != GuildWarManager.Instance.MyGuildWarTeamType && GuildWarManager.Instance.AmIGuildWarMember);

                    // During Break the button may be visible but is never interactable. In the two
                    // halves, the spot must also be attackable.
                    _attackButtonInteractable = _guildWarSpot.Attackable && guildWarState.GuildWarStateType != MyEnum.GuildWarStateType.Break;
                }
                break;
        }

        var defenceTeams = GuildWarManager.Instance.DefenceTeams_BySpotNUmber[_guildWarSpot.SpotNumberAsString];
        _isEmptyDefenceTeams = defenceTeams.Count == 0;

        GuildWarSpotTeamListItem presentationGuildWarSpotTeamListItem = null;

        // The list is rebuilt from scratch: the tracked items are dropped and the layout's pooled
        // items are released before new ones are taken.
        _guildWarSpotTeamListItems.Clear();

        GuildWarTeamDisplayedLayout.ReleaseAll();
        for (int i = 0; i < defenceTeams.Count; ++i)
        {
            var defenceTeam = defenceTeams[i];

            var guildWarSpotTeamListItem = GuildWarTeamDisplayedLayout.Get<GuildWarSpotTeamListItem>();
            guildWarSpotTeamListItem.SetActive(true);
            guildWarSpotTeamListItem.Init(_guildWarSpot, OnClickGuildWarTeamListItem);
            _guildWarSpotTeamListItems.Add(guildWarSpotTeamListItem);

            guildWarSpotTeamListItem.SetData(defenceTeam);

            if (string.IsNullOrEmpty(presentationUserNickname) == false)
            {
                // A match on both nickname and team number marks the old selection's new item.
                if (presentationUserNickname == defenceTeam["Nickname"].Value &&
                    presentationUserTeamNumber == defenceTeam["TeamNumber"].AsInt)
                {
                    presentationGuildWarSpotTeamListItem = guildWarSpotTeamListItem;
                }
            }

            // The first item is the fallback. A match found at a later index still overrides it:
            // with a match at index 2, index 0 is picked first and index 2 replaces it. With no
            // teams, nothing is selected.
            if (i == 0 && presentationGuildWarSpotTeamListItem == null)
            {
                // 처음 리스트 아이템 선택.
                presentationGuildWarSpotTeamListItem = guildWarSpotTeamListItem;
            }
        }
        GuildWarTeamDisplayedLayout.UpdateDisplayedItems();

        _selectedGuildWarTeamListItem = presentationGuildWarSpotTeamListItem;

        if (_selectedGuildWarTeamListItem == null)
        {
            ClearHeroRenderTexture();
        }
        else
        {
            // Only this item is marked, since every item in the list is newly initialised.
            _selectedGuildWarTeamListItem.Selected = true;
            UpdateHeroRenderTexture();
        }

        UpdateAttackButtonInteractable();

        SpotInfoText.text = _guildWarSpot.GetInfoText();
    }

    private void OnClickGuildWarTeamListItem(GuildWarSpotTeamListItem clickedGuildWarTeamListItem)
    {
        // Toggle: clicking the already selected item deselects it, and clicking any other item
        // selects it. Selected is read before the loop below changes it.
        _selectedGuildWarTeamListItem = clickedGuildWarTeamListItem.Selected ? null : clickedGuildWarTeamListItem;

        for (int i = 0; i < _guildWarSpotTeamListItems.Count; ++i)
        {
            var guildWarSpotTeamListItem = _guildWarSpotTeamListItems[i];
            // Keeps at most one item marked as selected, matching the selection field.
            guildWarSpotTeamListItem.Selected = guildWarSpotTeamListItem == _selectedGuildWarTeamListItem;
        }

        if (_selectedGuildWarTeamListItem == null)
        {
            ClearHeroRenderTexture();
        }
        else
        {
            UpdateHeroRenderTexture();
        }

        UpdateAttackButtonInteractable();
    }

    private void UpdateGuildInfo()
    {
        // A spot with no owning guild data shows the "no guild" mark and an empty name.
        var guildData = GuildWarManager.Instance.GetGuildData(_guildWarSpot.GuildWarTeamTypeForOwner);
        if (guildData == null)
        {
            GuildMarkIconAttacher.Get<GuildMarkIcon>().SetNoGuild();
            GuildNameText.text = string.Empty;
        }
        else
        {
            var guildInfo = GuildInfoManager.GetGuildInfo(guildData["GuildId"].Value);
            // The mark and name are filled only when GuildInfoUpdated emits. The subscription sits
            // in the left time set, so the next refresh drops it.
            guildInfo.GuildInfoUpdated
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    GuildMarkIconAttacher.Get<GuildMarkIcon>().SetByGuildInfo(guildInfo);
                    GuildNameText.text = guildInfo.GuildName;
                }).AddTo(_disposableForLeftTime);
        }
    }

    private void UpdateSpotInfo()
    {
        string buildingIconImagePath = ResourceManager.GetGuildWarImagePath(_guildWarSpot.GuildWarSpotTypeInfo["IconImage"].Value);
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(buildingIconImagePath, BuildingIconImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);

        // Fills the format with the spot number and the spot type name.
        SpotTypeNameText.SetText("{GuildWar_NumberOfSpotName}", _guildWarSpot.SpotNumberAsString, _guildWarSpot.GuildWarSpotTypeInfo["Name"].Value);

        ScoreDescText.SetText("{GuildWar_SpotVictoryPointPerMinute}", _guildWarSpot.GuildWarSpotTypeInfo["VictoryPointPerMinute"].AsInt);
    }

    private void UpdateLeftTimeToBattleEnd()
    {
        LeftTimeContainer.SetActive(true);

        // StartWith(-1) draws the label immediately instead of after the first second. The state
        // is re-read on each tick, so both the label and the end time follow state changes.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(-1)
            .TakeUntilDisable(this)
            .Subscribe(count =>
            {
                var guildWarState = GuildWarManager.Instance.GuildWarState.Value;
                LeftTimeText.SetText(
                    "{GuildWar_LeftTimeToState}",
                    Util.FormatTranslationString(ConstVar.GuildWarStateTypeNames_ByGuildWarStateType[guildWarState.GuildWarStateType]),
                    TimeManager.GetLeftTimeInFormatToDayHHMM(guildWarState.EndAt));

            }).AddTo(this).AddTo(_disposableForLeftTime);
    }

    private void UpdateLeftTimeToShieldEnd()
    {
        LeftTimeContainer.SetActive(true);

        // The same timer pattern, counting down to the end of the spot's shield instead of the end
        // of the current phase.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(-1)
            .TakeUntilDisable(this)
            .Subscribe(count =>
            {
                var guildWarState = GuildWarManager.Instance.GuildWarState.Value;
                LeftTimeText.SetText(
                    "{GuildWar_LeftTimeToShieldEnd}",
                    TimeManager.GetLeftTimeInFormat(_guildWarSpot.GetLeftTimeToShieldEnd(), true));

            }).AddTo(this).AddTo(_disposableForLeftTime);
    }

    private void ClearHeroRenderTexture()
    {
        // An empty hero list shows only the background. Its name is built from BackgroundIndex, so
        // "3" gives "GuildWarSpotInfoHeroRendererBg_3".
        GuildWarSpotRenderTexturePanel.Show(new List<string>(), "GuildWarSpotInfoHeroRendererBg_" + _guildWarSpot.GuildWarSpotTypeInfo["BackgroundIndex"].Value, 0f, 0);
    }

    private void UpdateHeroRenderTexture()
    {
        // Shows the selected team's heroes over the same spot background used by
        // ClearHeroRenderTexture.
        GuildWarSpotRenderTexturePanel.Show(_selectedGuildWarTeamListItem.HeroIndices, "GuildWarSpotInfoHeroRendererBg_" + _guildWarSpot.GuildWarSpotTypeInfo["BackgroundIndex"].Value, 0f, 0);
    }

    private void UpdateGodInfo()
    {
        // The spot type info is looked up in the table by the spot's Type value.
        var guildWarSpotType = _guildWarSpot.GuildWarSpotInfo["Type"].Value;
        var spotTypeInfo = TableUtils.Tables.GuildWarSpotTypeInfo.Get(guildWarSpotType);

        JSONArray godIndices = spotTypeInfo["GodHeroIndices"].AsArray;
        // A spot type without gods hides the god section.
        if (godIndices.Count == 0)
        {
            GodInfoContainer.SetActive(false);
            return;
        }

        GodInfoContainer.SetActive(true);

        // Only the first god index is shown, even when the array holds more.
        var godIndex = godIndices[0].Value;

        GodIconAttacher.Get<GodIcon>().Init(godIndex);
        GodSubNameText.text = spotTypeInfo["GodSubName"].Value;
        GodDescText.text = TableUtils.Tables.HeroInfo.Get(godIndex)["Description"].Value;
    }

    private void UpdateAttackButtonInteractable()
    {
        // Attacking needs all three: a selected team, that team not already under attack, and the
        // state-based flag from UpdateUI.
        AttackButton.interactable = _selectedGuildWarTeamListItem != null && _selectedGuildWarTeamListItem.IsAttacking == false && _attackButtonInteractable;
    }
}
