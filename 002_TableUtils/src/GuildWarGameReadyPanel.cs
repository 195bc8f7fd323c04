/*
 * Drives the guild-war team setup panel, where the player picks heroes from a sortable list into
 * team slots and sends the teams to the server. Awake builds the sort options and the save-button
 * handler once. Each OnEnable rebuilds the hero icons, sorts them, restores the previous selection
 * (from the server's application teams, or else from a locally stored setting), and wires
 * per-enable subscriptions that end on disable. The save button's interactable state is recomputed
 * from the war phase and two change flags. That same state tells the back-button hook whether to
 * warn about unsaved changes before leaving.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx.Triggers;

public class GuildWarGameReadyPanel : MonoBehaviourSingleton<GuildWarGameReadyPanel>
{
    public GuildWarSelectedHeroList SelectedHeroList;
    public CustomText LeftTimeText;
    public ExtendButton AutoSelectHeroButton;
    public ExtendButton DeselectAllHeroButton;
    public Dropdown HeroListSortDropdown;
    public ToggleButton HeroListSortUpDownToggleButton;
    public DisplayedLayout HeroListDisplayedLayout;
    public ExtendButton SaveTeamButton;
    public GameObject SaveTeamButtonEffect;

    /// <summary>
    /// Icons shown in the hero list, kept in the current sort order; SortHeroList replaces this
    /// list with a newly ordered one, so other code should not hold on to an old reference.
    /// </summary>
    List<GuildWarGameReadyHeroIcon> _GuildWarGameReadyHeroIcons = new List<GuildWarGameReadyHeroIcon>();
    HeroListSortDropdownDataProvider[] heroIconSortDataProviders;
    CompositeDisposable _disposable = new CompositeDisposable();
    /// <summary>
    /// Set by InitSelectedHero when a hero in the saved server teams is no longer found as
    /// selectable, or when its current combat power differs from the saved value; this enables
    /// saving even with no slot change.
    /// </summary>
    ReactiveProperty<bool> _ChangedHeroCombatPower = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Holds the descending sort type, or the enum value one past it when ascending order is chosen
    /// (see SortHeroList).
    /// </summary>
    public ReactiveProperty<MyEnum.HEROSORT_TYPE> CurrentSortType = new ReactiveProperty<MyEnum.HEROSORT_TYPE>(MyEnum.HEROSORT_TYPE.CombatPowerDown);

    /// <summary>
    /// Pairs a dropdown label and sort type with two key functions for the same criterion: one
    /// reads an existing icon, the other reads raw HeroData, so CreateHeroList can order heroes
    /// before icons exist.
    /// </summary>
    class HeroListSortDropdownDataProvider
    {
        public HeroListSortDropdownDataProvider(string label,
            MyEnum.HEROSORT_TYPE heroSortType,
            Func<GuildWarGameReadyHeroIcon, double> sortFuncForGuildWarGameReadyHeroIcon,
            Func<HeroData, double> sortFuncForHeroData)
        {
            Label = label;
            HeroSortType = heroSortType;
            SortFuncForGuildWarGameReadyHeroIcon = sortFuncForGuildWarGameReadyHeroIcon;
            SortFuncForHeroData = sortFuncForHeroData;
        }

        public string Label { private set; get; }
        public MyEnum.HEROSORT_TYPE HeroSortType { private set; get; }
        public Func<GuildWarGameReadyHeroIcon, double> SortFuncForGuildWarGameReadyHeroIcon { private set; get; }
        public Func<HeroData, double> SortFuncForHeroData { private set; get; }
    }

    protected override void Awake()
    {
        base.Awake();

        // The array order must match the dropdown option order, because the dropdown's value is
        // used directly as an index into this array.
        heroIconSortDataProviders = new HeroListSortDropdownDataProvider[]
        {
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortCombatPower}"), MyEnum.HEROSORT_TYPE.CombatPowerDown, x => x.HeroData.GetCombatPower(), y => y.GetCombatPower()),
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortSpeed}"), MyEnum.HEROSORT_TYPE.SpeedDown, x => x.HeroData.Stat.Value.Spd, y => y.Stat.Value.Spd),
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortHp}"), MyEnum.HEROSORT_TYPE.HpDown, x => x.HeroData.Stat.Value.Hp, y => y.Stat.Value.Hp),
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortAttackPower}"), MyEnum.HEROSORT_TYPE.AtkDown, x => x.HeroData.Stat.Value.Atk, y => y.Stat.Value.Atk),
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortEvolveGrade}"), MyEnum.HEROSORT_TYPE.EvolveGradeDown, x => x.HeroData.EvolveGrade.Value, y => y.EvolveGrade.Value),
            new HeroListSortDropdownDataProvider(CustomText.translateText("{GameReady_SortLevel}"), MyEnum.HEROSORT_TYPE.LevelDown, x => x.HeroData.Level.Value, y => y.Level.Value),
        };
        foreach (var sortData in heroIconSortDataProviders)
        {
            HeroListSortDropdown.options.Add(new Dropdown.OptionData(sortData.Label));
        }
        HeroListSortDropdown.value = -1;
        HeroListSortUpDownToggleButton.IsOn = false;

        // Subscriptions made in Awake are tied to destroy, not disable, so they live for the whole
        // object and are made only once.
        HeroListSortUpDownToggleButton.OnChanged.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                SortHeroList();
            }).AddTo(this);

        // ThrottleFirst drops any further clicks for one second after a click is accepted, so
        // rapid clicks send the team only once.
        SaveTeamButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .ThrottleFirst(TimeSpan.FromMilliseconds(1000))
            .Subscribe(_ =>
            {
                // With empty slots, saving goes through a yes/no popup that calls SaveTeam as its
                // callback; a full selection saves at once.
                if (SelectedHeroList.SelectedHeroCount.Value < SelectedHeroList.MAX_SELECTABLE_HERO_COUNT)
                {
                    string confirmMessage = CustomText.translateTextWithParams("{GuildWar_SaveTeam_EmptySlot_Alert_Message}");
                    DialogManager.CreateYesNoPopup("{GuildWar_SaveTeam_EmptySlot_Alert_Title}", confirmMessage, SaveTeam);
                }
                else
                {
                    SaveTeam();
                }
            }).AddTo(this);
    }

    /// <summary>
    /// Sends the selected teams' JSON; only on success does it request the guild data again without
    /// waiting for it, show the completion message and close the panel.
    /// </summary>
    void SaveTeam()
    {
        var json = SelectedHeroList.GetTeams();

        HTTPNetworkManager.Instance.GuildWarTeamsSet_AsObservable(json).Subscribe(_ =>
        {
            HTTPNetworkManager.Instance.GetGuild_AsObservable().Subscribe();
            DialogManager.Instance.CreateMessage("GuildWar_SaveTeam_Completed");
            PanelLayerManager.Instance.HideCurrentPanel();
        });
    }

    /// <summary>
    /// Saving is allowed only in the Prepare phase: always when no team has been applied yet,
    /// otherwise only if a slot changed or a saved hero's combat power changed. The glow effect
    /// follows the resulting interactable state, which OnFocus also reads as "unsaved changes".
    /// </summary>
    void UpdateSaveButtonActive()
    {
        var gwState = GuildWarManager.Instance.GuildWarState.Value;

        if (gwState.GuildWarStateType == MyEnum.GuildWarStateType.Prepare)
        {
            var applicationTeams = GuildWarManager.Instance.ApplicationTeams;

            if (applicationTeams == null || applicationTeams.Count == 0)
            {
                SaveTeamButton.interactable = true;
            }
            else
            {
                SaveTeamButton.interactable = _ChangedHeroCombatPower.Value || SelectedHeroList.Changed.Value;
            }
        }
        else
        {
            SaveTeamButton.interactable = false;
        }

        SaveTeamButtonEffect.SetActive(SaveTeamButton.interactable);
    }

    /// <summary>
    /// The order matters: the icons must exist and be sorted before InitSelectedHero looks them up
    /// by hero id to restore the selection.
    /// </summary>
    void OnEnable()
    {
        SelectedHeroList.Init();

        ScrollHeroListToTop();

        CreateHeroList();

        SortHeroList();

        InitSelectedHero();

        // These subscriptions end on disable and are recreated on every enable, so repeated
        // enables do not stack handlers.
        AutoSelectHeroButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Unity finds the coroutine by its method name here, so renaming
                // TryAutoSelectHeroCoroutine breaks this call without a compile error.
                StartCoroutine("TryAutoSelectHeroCoroutine");
            }).AddTo(this);

        DeselectAllHeroButton.OnClickAsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                DialogManager.Instance.CreateMessageWithAction("DeselectAllHeroConfirmMessage",
                    () =>
                    {
                        // Each selected hero is unselected through its list icon, so the icon's
                        // own state is reset along with the slot.
                        var heroIconList = SelectedHeroList.GetAllGameReadyHeroIcon();
                        for (int i = 0; i < heroIconList.Count; ++i)
                        {
                            var heroIcon = heroIconList[i];
                            TryUnselectHero(GetGuildWarGameReadyHeroIcon(heroIcon.HeroId));
                        }
                    });
            }).AddTo(this);

        // StartWith makes the first tick fire at once, so the countdown and save button are
        // updated without waiting one second.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(-1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                var gwState = GuildWarManager.Instance.GuildWarState.Value;

                if (gwState.GuildWarStateType == MyEnum.GuildWarStateType.Prepare)
                {
                    LeftTimeText.SetText("{GuildWar_LeftTime_MatchStart}", TimeManager.GetLeftTimeInFormatToDayHHMM(gwState.EndAt));
                    UpdateSaveButtonActive();
                }
                else
                {
                    LeftTimeText.SetText("{GuildWar_SaveTeam_TimeOver}");
                    // Clearing the composite disposes this timer subscription itself, so ticking
                    // stops once the Prepare phase is over; the composite can still be reused on
                    // the next enable.
                    _disposable.Clear();
                }
            })
            .AddTo(this)
            .AddTo(_disposable);

        HeroListSortDropdown.onValueChanged.AsObservable()
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                SortHeroList();
            }).AddTo(this);

        _ChangedHeroCombatPower.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateSaveButtonActive();
            }).AddTo(this);

        SelectedHeroList.Changed.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateSaveButtonActive();
            }).AddTo(this);

        // The focus handlers are static events, so they are removed again in OnDisable.
        PanelLayerManager.FocusHandler += OnFocus;
        PanelLayerManager.UnfocusHandler += OnUnfocus;
    }

    private void OnDisable()
    {
        PanelLayerManager.FocusHandler -= OnFocus;
        PanelLayerManager.UnfocusHandler -= OnUnfocus;
    }

    /// <summary>
    /// Restores the selection. With no applied server teams, it reads a backtick-separated setting
    /// of (heroId, slot position) pairs, with MAX_GUILDWAR_TEAM_SLOT_COUNT pairs per player. With
    /// applied teams, it reads each team's heroes from the JSON.
    /// </summary>
    void InitSelectedHero()
    {
        var targetJsonArray = GuildWarManager.Instance.ApplicationTeams;
        if (targetJsonArray == null || targetJsonArray.Count == 0)
        {
            var settingValue = MyAccountInfo.Instance.GetString("Setting_GuildWarSelectedHeroes", string.Empty);
            // An empty setting returns early and skips InitChanged at the end of this method.
            if (string.IsNullOrEmpty(settingValue)) return;

            try
            {
                var split = settingValue.Split('`');

                var SLOTINDEX_POSITION = 2;

                var teamSlotCount = SelectedHeroList.MAX_GUILDWAR_TEAM_SLOT_COUNT;
                var onePlayerSplitCount = teamSlotCount * SLOTINDEX_POSITION;
                // Integer division ignores leftover fields; for example, with a slot count of 5,
                // each player takes 10 fields, so 23 fields give 2 players and the last 3 fields
                // are unused.
                var playerCount = split.Length / onePlayerSplitCount;

                for (var playerindex = 0; playerindex < playerCount; ++playerindex)
                {
                    for (var teamslotindex = 0; teamslotindex < teamSlotCount; ++teamslotindex)
                    {
                        string heroId = split[playerindex * onePlayerSplitCount + teamslotindex * SLOTINDEX_POSITION];
                        string slotPosition = split[playerindex * onePlayerSplitCount + teamslotindex * SLOTINDEX_POSITION + 1];
                        if (string.IsNullOrEmpty(heroId) || string.IsNullOrEmpty(slotPosition)) continue;
                        // The stored position is offset by POSITION_START_INDEX_FOR_GUILDWAR to
                        // get a zero-based slot within the player's block of slots.
                        var intSlotPosition = int.Parse(slotPosition);

                        var heroIcon = _GuildWarGameReadyHeroIcons.FirstOrDefault(hicig => hicig.IsSelectable() && hicig.HeroId == heroId);

                        if (heroIcon != null)
                        {
                            TrySelectHero(heroIcon, playerindex * SelectedHeroList.MAX_GUILDWAR_TEAM_SLOT_COUNT  + (intSlotPosition - SelectedHeroList.POSITION_START_INDEX_FOR_GUILDWAR));
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        else
        {
            // The flag is reset first so it reflects only this restore.
            _ChangedHeroCombatPower.Value = false;

            for (int playerIndex = 0; playerIndex < targetJsonArray.Count; ++playerIndex)
            {
                var teamData = targetJsonArray[playerIndex];

                // TeamNumber is 1-based in the JSON; for example, team 2 with Position equal to
                // the start index plus 1 maps to global slot MAX_GUILDWAR_TEAM_SLOT_COUNT + 1.
                int teamNumber = teamData["TeamNumber"].AsInt - 1;
                var selectedHeroes = teamData["SelectedHeroes"].AsArray;

                for (int i = 0; i < selectedHeroes.Count; ++i)
                {
                    var selectedHero = selectedHeroes[i];
                    string heroId = selectedHero["Id"].Value;
                    int position = selectedHero["Position"].AsInt;

                    var heroIcon = _GuildWarGameReadyHeroIcons.FirstOrDefault(hicig => hicig.IsSelectable() && hicig.HeroId == heroId);

                    if (heroIcon != null)
                    {
                        TrySelectHero(heroIcon, teamNumber * SelectedHeroList.MAX_GUILDWAR_TEAM_SLOT_COUNT + (position - SelectedHeroList.POSITION_START_INDEX_FOR_GUILDWAR));
                    }

                    // A saved hero that is missing or unselectable, or whose current combat power
                    // differs from the saved CombatPower, marks the team as changed so it can be
                    // saved again.
                    if (heroIcon == null || heroIcon != null && heroIcon.HeroData.CombatPower.Value != selectedHero["CombatPower"].AsInt)
                    {
                        _ChangedHeroCombatPower.Value = true;
                    }
                }
            }
        }

        // Runs after the restored heroes are placed, in both branches, so the restore is in place
        // before the change tracking is initialised.
        SelectedHeroList.InitChanged();
    }

    /// <summary>
    /// Clears every slot, then adds one hero per fixed-update step until TryAutoSelectHero reports
    /// nothing more. The failure message appears only if even the first attempt fails.
    /// </summary>
    IEnumerator TryAutoSelectHeroCoroutine()
    {
        var allGameReadyHeroIconList = SelectedHeroList.GetAllGameReadyHeroIcon();
        for (int i = 0; i < allGameReadyHeroIconList.Count; ++i)
        {
            var gameReadyHeroIcon = allGameReadyHeroIconList[i];

            TryUnselectHero(GetGuildWarGameReadyHeroIcon(gameReadyHeroIcon.HeroId));
        }

        yield return ConstVar.WaitForFixedUpdate;

        bool first = true;
        while (true)
        {
            bool success = TryAutoSelectHero();
            if (success == false)
            {
                if (first)
                {
                    DialogManager.Instance.CreateMessage("AutoSelectHeroFail");
                }
                break;
            }

            first = false;

            yield return ConstVar.WaitForFixedUpdate;
        }
    }

    /// <summary>
    /// Heroes that are already selected skip the state check, so they can always be unselected even
    /// when their state is not Selectable.
    /// </summary>
    public void OnClickHeroIcon(GuildWarGameReadyHeroIcon hic)
    {
        if (hic == null || string.IsNullOrEmpty(hic.HeroId)) return;

        if (SelectedHeroList.IsHeroIdExist(hic.HeroId) == false)
        {
            if (hic.ButtonState_ != GuildWarGameReadyHeroIcon.ButtonState.Selectable)
            {
                if (hic.ButtonState_ == GuildWarGameReadyHeroIcon.ButtonState.Uninteractable_BlockedHeroByEvolveGrade)
                {
                    // The required evolve grade comes from the arena grade table row for the
                    // player's current arena grade and is passed into the message.
                    var arenaGrade = MyAccountInfo.Instance.ArenaData.Value["ArenaGrade"].AsInt;
                    var requiredEvolveGrade = TableUtils.Tables.ArenaGradeInfo.Get(arenaGrade)["RequireEvolveGrade"].AsInt;
                    // The message key is the enum member's name, so renaming a ButtonState member
                    // changes which message is looked up.
                    DialogManager.Instance.CreateMessage(hic.ButtonState_.ToString(), requiredEvolveGrade);
                }
                else
                {
                    DialogManager.Instance.CreateMessage(hic.ButtonState_.ToString());
                }

                return;
            }
        }

        // Only icons in the hero list toggle selection; clicks on icons in the selected list do
        // nothing here.
        switch (hic.IconLocation_)
        {
            case GuildWarGameReadyHeroIcon.IconLocation.HeroList:
                {
                    if (SelectedHeroList.IsHeroIdExist(hic.HeroId))
                    {
                        TryUnselectHero(hic);
                    }
                    else
                    {
                        TrySelectHero(hic);
                    }

                    break;
                }
            case GuildWarGameReadyHeroIcon.IconLocation.SelectedList:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// The default slot of -1 is passed straight to SelectHero. The icon is marked selected only
    /// after the list accepts the hero, which keeps the list and the icon state in step.
    /// </summary>
    void TrySelectHero(GuildWarGameReadyHeroIcon hic, int slot = -1)
    {
        if (SelectedHeroList.CanAddMoreHero() == false) return;

        if (hic.IsSelectable() == false) return;

        if (SelectedHeroList.SelectHero(hic, slot) == false) return;

        hic.SelectThisHero();
    }

    /// <summary>
    /// Accepts null because GetGuildWarGameReadyHeroIcon returns null for an unknown id. The slot
    /// is removed by the HeroData's id before the icon's state is reset.
    /// </summary>
    public void TryUnselectHero(GuildWarGameReadyHeroIcon hic)
    {
        if (hic == null) return;

        SelectedHeroList.UnselectHero(hic.HeroData.HeroId);

        hic.UnselectThisHero();
    }

    /// <summary>
    /// Linear search that returns the first icon whose HeroData id equals heroId; it returns null
    /// if none match or if heroId is null.
    /// </summary>
    public GuildWarGameReadyHeroIcon GetGuildWarGameReadyHeroIcon(string heroId)
    {
        foreach (var each in _GuildWarGameReadyHeroIcons)
        {
            if (each.HeroData != null && string.IsNullOrEmpty(each.HeroData.HeroId) == false &&
                each.HeroData.HeroId.Equals(heroId))
            {
                return each;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search and result as GetGuildWarGameReadyHeroIcon.
    /// </summary>
    public GuildWarGameReadyHeroIcon GetGameReadyHeroIcon(string heroId)
    {
        foreach (var each in _GuildWarGameReadyHeroIcons)
        {
            if (each.HeroData != null && string.IsNullOrEmpty(each.HeroData.HeroId) == false && each.HeroData.HeroId.Equals(heroId))
            {
                return each;
            }
        }

        return null;
    }

    void ClearHeroList()
    {
        // Each icon is cleared before the list is emptied; the pooled objects themselves are
        // released later in CreateHeroList.
        for (int i = 0; i < _GuildWarGameReadyHeroIcons.Count; ++i)
        {
            _GuildWarGameReadyHeroIcons[i].Clear();
        }

        _GuildWarGameReadyHeroIcons.Clear();
    }

    void CreateHeroList()
    {
        ClearHeroList();

        var heroList = MyAccountInfo.Instance.GetAllHeroDataByUnitType(MyEnum.UnitType.Hero);
        // Uses the HeroData key because the icons do not exist yet; the toggle being on means
        // ascending order, matching SortHeroList.
        var sortFunc = heroIconSortDataProviders[HeroListSortDropdown.value].SortFuncForHeroData;

        if (HeroListSortUpDownToggleButton.IsOn)
        {
            heroList = heroList.OrderBy(sortFunc).ToList();
        }
        else
        {
            heroList = heroList.OrderByDescending(sortFunc).ToList();
        }

        // Returns every pooled item before taking one per hero, so the layout holds exactly the
        // heroes in heroList.
        HeroListDisplayedLayout.ReleaseAll();
        foreach (var hd in heroList)
        {
            var heroIcon = HeroListDisplayedLayout.Get<GuildWarGameReadyHeroIcon>();
            heroIcon.SetData(GuildWarGameReadyHeroIcon.IconLocation.HeroList, hd, true);
            heroIcon.UpdateButtonState();

            _GuildWarGameReadyHeroIcons.Add(heroIcon);
        }

        HeroListDisplayedLayout.ForceRebuildLayoutImmediate();
        HeroListDisplayedLayout.UpdateDisplayedItems();
    }

    /// <summary>
    /// Places at most one hero per call: for the first slot that can accept a hero, it picks the
    /// selectable icon with the highest combat power. Returns true once a placement has been
    /// attempted, and false when no slot or candidate is found.
    /// </summary>
    bool TryAutoSelectHero()
    {
        var listSelectableHeroIcon = GetCurrentSelectableHeroIconList().Select(heroIcon => heroIcon.GetComponent<GuildWarGameReadyHeroIcon>()).ToList();
        Func<int, bool> GetMaxCombatPowerHeroIconAndSelect = (slot) =>
        {
            GuildWarGameReadyHeroIcon maxCombatPowerHeroIcon = null;
            // Starting at 0 with a strict comparison means heroes with combat power 0 or less are
            // never picked, and ties go to the earlier icon; for example, powers 800, 1200, 1200
            // pick the first 1200.
            double maxCombatPower = 0;

            if (SelectedHeroList.CanAdd(slot))
            {
                for (int i = 0; i < listSelectableHeroIcon.Count; ++i)
                {
                    var cp = listSelectableHeroIcon[i].HeroData.CombatPower.Value;
                    if (maxCombatPower < cp)
                    {
                        maxCombatPower = cp;
                        maxCombatPowerHeroIcon = listSelectableHeroIcon[i];
                    }
                }

                if (maxCombatPowerHeroIcon != null)
                {
                    TrySelectHero(maxCombatPowerHeroIcon, slot);
                    return true;
                }
            }

            return false;
        };

        for (int i = 0; i < SelectedHeroList.MAX_SELECTABLE_HERO_COUNT; ++i)
        {
            if (GetMaxCombatPowerHeroIconAndSelect.Invoke(i))
            {
                return true;
            }
        }

        return false;
    }

    public List<GuildWarGameReadyHeroIcon> GetCurrentSelectableHeroIconList()
    {
        return _GuildWarGameReadyHeroIcons.Where(hicig => hicig.IsSelectable() == true).ToList();
    }

    /// <summary>
    /// LINQ ordering is stable, so icons with equal keys keep their previous relative order.
    /// </summary>
    void SortHeroList()
    {
        ScrollHeroListToTop();

        // For example, SpeedDown with the toggle on stores the enum value one after SpeedDown.
        CurrentSortType.Value = (MyEnum.HEROSORT_TYPE)((int)heroIconSortDataProviders[HeroListSortDropdown.value].HeroSortType + (HeroListSortUpDownToggleButton.IsOn?1:0 ));

        var sortFunc = heroIconSortDataProviders[HeroListSortDropdown.value].SortFuncForGuildWarGameReadyHeroIcon;

        if (HeroListSortUpDownToggleButton.IsOn)
        {
            _GuildWarGameReadyHeroIcons = _GuildWarGameReadyHeroIcons.OrderBy(sortFunc).ToList();
        }
        else
        {
            _GuildWarGameReadyHeroIcons = _GuildWarGameReadyHeroIcons.OrderByDescending(sortFunc).ToList();
        }

        for (int i = 0; i < _GuildWarGameReadyHeroIcons.Count; ++i)
        {
            var heroIcon = _GuildWarGameReadyHeroIcons[i];
            // The sibling index sets the drawn order in the layout, so the transforms follow the
            // sorted list.
            heroIcon.transform.SetSiblingIndex(i);
        }

        HeroListDisplayedLayout.ForceRebuildLayoutImmediate();
        HeroListDisplayedLayout.UpdateDisplayedItems();
    }

    /// <summary>
    /// Resets the container's local position to zero, which is the top of the list.
    /// </summary>
    void ScrollHeroListToTop()
    {
        HeroListDisplayedLayout.ItemContainer.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Runs for every panel's focus event, so it first checks that this panel is the one gaining
    /// focus. It then hooks the global back button, asking for confirmation before leaving when no
    /// team was ever applied or when saving is still possible.
    /// </summary>
    private void OnFocus(GameObject currentPanel, bool hideAllPanels)
    {
        if (gameObject != currentPanel) return;

        Action<Action> checkUnsavedTeamAction = (onCanClick) =>
        {
            var applicationTeams = GuildWarManager.Instance.ApplicationTeams;

            if (applicationTeams == null || applicationTeams.Count == 0)
            {
                DialogManager.Instance.CreateMessageWithAction("GuildWar_ConfirmExitWithoutSaveFirstTeam", () =>
                {
                    onCanClick();
                });
                return;
            }

            // SaveTeamButton.interactable is used as the "unsaved changes" flag, as kept up to
            // date by UpdateSaveButtonActive.
            if (SaveTeamButton.interactable == true)
            {
                DialogManager.Instance.CreateMessageWithAction("GuildWar_ConfirmExitWithoutSaveChangedTeam", () =>
                {
                    onCanClick();
                });
                return;
            }

            onCanClick();
        };

        GlobalBackwardButton.Instance.OverrideBeforeClickCallback(checkUnsavedTeamAction);
    }

    /// <summary>
    /// Removes the back-button hook only when this panel loses focus, so other panels can set their
    /// own.
    /// </summary>
    private void OnUnfocus(GameObject currentPanel, bool hidingAllPanels)
    {
        if (gameObject != currentPanel) return;

        GlobalBackwardButton.Instance.OverrideBeforeClickCallback(null);
    }
}
