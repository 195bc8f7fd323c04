/*
 * A hero slot for the pre-battle hero picker. It builds a hero icon and a game-ready add-on from
 * its own prefabs, and decides whether the hero may be picked in the current game mode. Callers
 * first store data with SetData, which keeps the slot hidden. They then call UpdateDisplayedItem,
 * which computes the button state, fills both child views and makes the slot visible. The selected
 * flag is a reactive property, and its subscription keeps the icon's highlight and dimming cover
 * in sync. The button state is recomputed whenever the panel's total selected hero count changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using MyEnum;
using TableUtils;

public class GameReadyHeroIcon : CustomLayoutItem, IDisplayedListItem
{
    #region Button State
    /// <summary>
    /// Why the hero cannot be picked. Only Selectable allows a pick, and every other value turns
    /// the dimming cover on.
    /// </summary>
    public enum ButtonState
    {
        Selectable,

        Uninteractable_Castle_OtherTeam,
        Uninteractable_Duplicated_HeroIndex,

        Uninteractable_Full_MyHeroSlot,

        Uninteractable_BannedHeroRoleType_MagicTower,
        Uninteractable_BannedHeroRoleType,

        Uninteractable_BlockedHeroByEvolveGrade,
        Uninteractable_Jungle_AlreadyUsedInOtherTeam,

        Uninteractable_NotEnoughPromotionGrade,

        Uninteractable_Rampart_Dead,

        Uninteractable_RandomArena_Locked,
    }

    public ButtonState ButtonState_ { get; set; }
    #endregion

    /// <summary>
    /// Which list the slot is shown in. Availability rules run only for HeroList, and the icon's
    /// button and click tooltip are enabled only for SelectedList.
    /// </summary>
    public enum IconLocation
    {
        None,

        HeroList,
        SelectedList
    }

    public HeroIcon HeroIconPrefab;
    public HeroIconAddOnForGameReady GameReadyHeroIconAddOnPrefab;
    public ExtendButton Button;

    [HideInInspector]
    public HeroIcon HeroIcon;
    [HideInInspector]
    public HeroIconAddOnForGameReady GameReadyHeroIconAddOn;
    [HideInInspector]
    public IconLocation IconLocation_;
    public HeroData HeroData;
    /// <summary>
    /// Parent to restore when the move tween finishes, since the slot is moved under the canvas
    /// root while it moves.
    /// </summary>
    private Transform _prevParent;
    private bool _enableSubscribeToHeroData;
    private bool _isAddedHeroStatByHeroCollectionSet;

    private ReactiveProperty<bool> _selected = new ReactiveProperty<bool>(false);
    /// <summary>
    /// A zero vector means no entry tween is played by UpdateDisplayedItem.
    /// </summary>
    private Vector3 _moveFromWorldPosition = new Vector3();

    public string HeroId => HeroData.HeroId;
    public string HeroIndex => HeroData.HeroIndex;
    public int BonusLevel { get; set; }
    /// <summary>
    /// Wins needed to unlock this hero's locked random arena slot. UpdateButtonState sets it and
    /// InitForRandomArena reads it.
    /// </summary>
    public int RandomArena_RequiredWin { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Skips while the hero icon has not been created yet. UpdateDisplayedItem replays the
        // value with a forced notify once the icon exists.
        _selected.TakeUntilDestroy(this).Subscribe((selected) =>
        {
            if (HeroIcon == null)
            {
                return;
            }

            HeroIcon.Selected = selected;

            _refreshAlphaCover();
        }).AddTo(this);

        // A UniRx ReactiveProperty sends its current value on subscribe, so the state is computed
        // once here and again on every change in the selected count.
        MonoBehaviourSingleton<GameReadyPanel>.Instance.SelectedHeroList_.TotalHeroCount.TakeUntilDestroy(this).Subscribe(_ =>
        {
            UpdateButtonState();

        }).AddTo(this);
    }

    private void OnDestroy()
    {
        // The add-on is only created by UpdateDisplayedItem, so it can still be null here.
        if (GameReadyHeroIconAddOn != null)
        {
            GameReadyHeroIconAddOn.ForceDispose();
        }
    }

    public void Clear()
    {
        this.HeroData = null;
        IconLocation_ = IconLocation.None;

        UnselectThisHero();
        // Hides the slot until UpdateDisplayedItem fills it again.
        this.CanvasGroup.alpha = 0f;
    }

    public void SetData(IconLocation iconLocation, HeroData heroData, int bonusLevel = 0, bool enableSubscribeToHeroData = true, bool isAddedHeroStatByHeroCollectionSet = true)
    {
        IconLocation_ = iconLocation;
        this.HeroData = heroData;
        this.BonusLevel = bonusLevel;

        this._enableSubscribeToHeroData = enableSubscribeToHeroData;
        this._isAddedHeroStatByHeroCollectionSet = isAddedHeroStatByHeroCollectionSet;

        // Only stores values and hides the slot. Nothing is built or shown until
        // UpdateDisplayedItem runs.
        this.CanvasGroup.alpha = 0f;
    }

    public void UpdateDisplayedItem()
    {
        // Runs first because the random arena branch below reads RandomArena_RequiredWin, which
        // this call sets.
        UpdateButtonState();

        if(HeroIcon == null)
        {
            // Child views are created once on first display and reused on later refills.
            HeroIcon = Instantiate(HeroIconPrefab, transform);
        }

        HeroIcon.Button.enabled = (IconLocation_ == IconLocation.SelectedList);
        HeroIcon.EnableClickTooltip = (IconLocation_ == IconLocation.SelectedList);
        HeroIcon.EnableSubscribeToHeroData = _enableSubscribeToHeroData;
        HeroIcon.BonusLevel = BonusLevel;
        HeroIcon.Init(HeroData, HEROICON_TYPE.ONLY_ILEP, _enableSubscribeToHeroData, _isAddedHeroStatByHeroCollectionSet);
        // Set after Init so that it replaces whatever level text Init wrote.
        if (HeroData.IsMaxLevel())
        {
            HeroIcon.Level.text = "MAX";
        }

        if (GameReadyHeroIconAddOn == null)
        {
            GameReadyHeroIconAddOn = Instantiate(GameReadyHeroIconAddOnPrefab, transform);
        }
        GameReadyHeroIconAddOn.HeroData = HeroData;
        GameReadyHeroIconAddOn.Init();

        if(MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.MagicTower)
        {
            GameReadyHeroIconAddOn.InitForMagicTower(MonoBehaviourSingleton<GameReadyPanel>.Instance.MagicTowerBannedHeroRoleType);
        }
        else if(MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Jungle)
        {
            GameReadyHeroIconAddOn.InitForJungle(MonoBehaviourSingleton<GameReadyPanel>.Instance.GetJungleFitHeroCombatPowerMultiplyRate(HeroData.HeroIndex), MonoBehaviourSingleton<GameReadyPanel>.Instance.IsJungleHeroIdsInOtherTeam(HeroData.HeroId), HeroIcon);
        }
        else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Rampart && MonoBehaviourSingleton<RampartPanel>.Instance != null && MonoBehaviourSingleton<RampartPanel>.Instance.DeadHeroes.Value != null)
        {
            GameReadyHeroIconAddOn.InitForRampart(MonoBehaviourSingleton<RampartPanel>.Instance.DeadHeroes.Value);
        }
        else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Episode)
        {
            GameReadyHeroIconAddOn.InitForEpisode();
        }
        else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.RandomArena)
        {
            GameReadyHeroIconAddOn.InitForRandomArena(RandomArena_RequiredWin);
        }

        // Runs for every mode, after any mode-specific setup.
        GameReadyHeroIconAddOn.InitForGameReady();

        if(_moveFromWorldPosition != default(Vector3))
        {
            Tween(_moveFromWorldPosition);
        }

        // A forced notify pushes the unchanged selected value to a freshly created icon, which the
        // Awake subscription skipped.
        _selected.SetValueAndForceNotify(_selected.Value);
        // The slot becomes visible only after all setup is done.
        this.CanvasGroup.alpha = 1f;
    }

    public void InitForTween(Vector3 fromWorldPosition)
    {
        _moveFromWorldPosition = fromWorldPosition;
    }

    public void Tween(Vector3 fromWorldPosition)
    {
        // Nothing to animate when the start point equals the current position.
        if(fromWorldPosition == transform.GetComponent<RectTransform>().position)
        {
            return;
        }

        float moveTime = 0.3f;

        Vector3 originalWorldPosition = transform.GetComponent<RectTransform>().position;

        // Jumps to the start point, then animates back to where the layout had placed the slot.
        transform.GetComponent<RectTransform>().position = fromWorldPosition;

        _prevParent = this.gameObject.transform.parent;
        // SetParent keeps the world position by default, so the jump is not undone. The slot sits
        // under the canvas root until OnTweenMoveComplete restores the saved parent.
        this.gameObject.transform.SetParent(UICanvas._Canvas.transform);

        // iTween calls the methods named in the hash by name every frame and at the end, so
        // renaming OnTweenMoveUpdate or OnTweenMoveComplete breaks the move. The motion lasts 0.3
        // seconds with quartic ease-out.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", fromWorldPosition,
            "to", originalWorldPosition,
            "time", moveTime,
            "onupdate", "OnTweenMoveUpdate",
            "oncomplete", "OnTweenMoveComplete",
            "easetype", "easeoutquart"));
    }

    void OnTweenMoveUpdate(Vector3 newPosition)
    {
        transform.GetComponent<RectTransform>().position = newPosition;
    }

    void OnTweenMoveComplete()
    {
        this.gameObject.transform.SetParent(_prevParent);
    }

    private void _refreshAlphaCover()
    {
        if(HeroIcon == null)
        {
            return;
        }

        // Dims the icon when it is already selected or cannot be picked.
        if(HeroIcon.Selected || ButtonState_ != ButtonState.Selectable)
        {
            HeroIcon.AlphaCover = true;
        }
        else
        {
            HeroIcon.AlphaCover = false;
        }
    }

    private void SetButtonState(ButtonState state)
    {
        ButtonState_ = state;

        _refreshAlphaCover();
    }

    public void UpdateButtonState()
    {
        // Resets to Selectable first. Slots outside HeroList keep this state, and in the hero list
        // the first matching check wins.
        SetButtonState(ButtonState.Selectable);

        if (IconLocation_ == IconLocation.HeroList)
        {
            Func<bool> isEnoughPromotionGradeTotallySelected = () =>
            {
                int promotionLimit = MonoBehaviourSingleton<GameReadyPanel>.Instance.GetMinimumRequiredHeroPromotionGradeToAdd();
                // A limit of -1 counts as not met, so every hero is blocked. With limit 3, grade 2
                // is blocked and grade 3 passes.
                if (promotionLimit == -1 || HeroData.PromotionGrade.Value < promotionLimit)
                {
                    return false;
                }

                return true;
            };


            // Rampart heroes listed as dead are blocked before any other check.
            if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Rampart && MonoBehaviourSingleton<RampartPanel>.Instance != null && MonoBehaviourSingleton<RampartPanel>.Instance.DeadHeroes.Value != null && MonoBehaviourSingleton<RampartPanel>.Instance.DeadHeroes.Value.ContainsKey(HeroData.HeroId))
            {
                SetButtonState(ButtonState.Uninteractable_Rampart_Dead);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.SelectedHeroList_.TotalHeroCount.Value >= MonoBehaviourSingleton<GameReadyPanel>.Instance.MaxSelectedHeroCount)
            {
                SetButtonState(ButtonState.Uninteractable_Full_MyHeroSlot);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.SelectedHeroList_.MyHeroCount >= MonoBehaviourSingleton<GameReadyPanel>.Instance.MaxMyHeroCount && IconLocation_ == IconLocation.HeroList)
            {
                SetButtonState(ButtonState.Uninteractable_Full_MyHeroSlot);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.SelectedHeroList_.IsHeroIndexExist(HeroData.HeroIndex))
            {
                SetButtonState(ButtonState.Uninteractable_Duplicated_HeroIndex);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.MagicTower && HeroData.GetHeroRoleType() == MonoBehaviourSingleton<GameReadyPanel>.Instance.MagicTowerBannedHeroRoleType)
            {
                SetButtonState(ButtonState.Uninteractable_BannedHeroRoleType_MagicTower);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Jungle && MonoBehaviourSingleton<GameReadyPanel>.Instance.IsJungleHeroIdsInOtherTeam(HeroId))
            {
                SetButtonState(ButtonState.Uninteractable_Jungle_AlreadyUsedInOtherTeam);
            }
            else if (isEnoughPromotionGradeTotallySelected() == false)
            {
                SetButtonState(ButtonState.Uninteractable_NotEnoughPromotionGrade);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Castle && MonoBehaviourSingleton<GameReadyPanel>.Instance.UsedHeroIndicesInOtherTeam_ForCastle.Contains(HeroIndex))
            {
                // Battle 전에, 상대팀이 실시간으로 들어온 상황에서에 따라 체크 변경
                SetButtonState(ButtonState.Uninteractable_Castle_OtherTeam);
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.Arena)
            {
                // The required evolve grade comes from the table row for the account's arena
                // grade. Lower heroes are blocked, and otherwise the state stays Selectable.
                int arenaGrade = MonoBehaviourSingleton<MyAccountInfo>.Instance.ArenaData.Value["ArenaGrade"].AsInt;
                int requiredEvolveGrade = Tables.ArenaGradeInfo.Get(arenaGrade)["RequireEvolveGrade"].AsInt;

                if (HeroData.EvolveGrade.Value < requiredEvolveGrade)
                {
                    SetButtonState(ButtonState.Uninteractable_BlockedHeroByEvolveGrade);
                }
            }
            else if (MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode == GAME_MODE.RandomArena)
            {
                int winCount = MonoBehaviourSingleton<MyAccountInfo>.Instance.RandomArenaData.Value["WinCount"].AsInt;
                // The config array is indexed by win count and gives how many hero slots are
                // available at that count.
                int availableHeroSlotCount = Tables.RandomArenaConfigInfo.GetJson("AvailableHeroSlotByWinCount")[winCount].AsInt;

                // The hero's slot is its position in the account's random arena hero list, or -1
                // when the index is not found.
                int thisSlot = MonoBehaviourSingleton<MyAccountInfo>.Instance.RandomArenaData.Value["Heroes"].AsArray.GetAsList().FindIndex((info) => { return info["Index"].Value == HeroData.HeroIndex; });
                // A slot equal to the available count still passes. With 2 wins and table[2] = 4,
                // slots 0 to 4 pass and slot 5 is checked.
                if(thisSlot < 0 || thisSlot > availableHeroSlotCount)
                {
                    // The first win count whose available slot count equals this slot number.
                    int requiredWin = Tables.RandomArenaConfigInfo.GetJson("AvailableHeroSlotByWinCount").AsArray.FindIndex((v) => { return v.AsInt == thisSlot; });
                    // A slot outside the available range is blocked only if it is also missing
                    // from the unlocked list.
                    if(MonoBehaviourSingleton<MyAccountInfo>.Instance.RandomArenaData.Value["UnlockedHeroSlots"].AsArray.FindIndex((v) => { return v.AsInt == thisSlot; }) == -1)
                    {
                        // 잠긴 슬롯
                        SetButtonState(ButtonState.Uninteractable_RandomArena_Locked);
                        RandomArena_RequiredWin = requiredWin;
                    }
                    else
                    {
                        // 현재 텀에서 미사용 슬롯
                        RandomArena_RequiredWin = 0;
                    }
                }
                else
                {
                    RandomArena_RequiredWin = 0;
                }
            }
        }
    }

    /// <summary>
    /// Setting the value runs the Awake subscription, which updates the highlight and the cover. A
    /// repeated equal value sends nothing.
    /// </summary>
    public void SelectThisHero()
    {
        _selected.Value = true;
    }

    public void UnselectThisHero()
    {
        _selected.Value = false;
    }

    /// <summary>
    /// True only when no rule blocks the hero and it is not already selected.
    /// </summary>
    public bool IsSelectable()
    {
        if (ButtonState_ == ButtonState.Selectable &&
            _selected.Value == false)
        {
            return true;
        }

        return false;
    }


}
