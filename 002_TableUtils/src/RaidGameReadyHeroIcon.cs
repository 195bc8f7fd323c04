/*
 * Builds one hero slot for the hero selection list, showing the hero icon, an optional player tag
 * and a single stat picked by the current sort type. SetData and UpdateHeroSortType only mark the
 * slot dirty, and SetData hides it while dirty. UpdateDisplayedItem does the real redraw later: it
 * creates the icon on first use, fills the stat texts and shows the slot again. UpdateState
 * changes the player tag and the selection look right away, without waiting for a redraw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

//출전 영웅 선택창에 사용되는 영웅 아이콘 스크립트입니다.
public class RaidGameReadyHeroIcon : CustomLayoutItem, IDisplayedListItem {
    /// <summary>
    /// Stays null until the first UpdateDisplayedItem creates it from HeroIconPrefab, so
    /// UpdateStateUI checks for null.
    /// </summary>
    [HideInInspector]
    public HeroIcon HeroIcon;
    public HeroIcon HeroIconPrefab;
    public GameObject HeroIconContainer;
    public CustomText PlayerNumberText;
    public ExtendButton Button;

    [Serializable]
    public class InfoBySortContainer {
        public GameObject Container;
        public CustomText CombatPower;
        public CustomText Hp;
        public CustomText AttackPower;
        public CustomText Speed;
        public CustomText EvolveGrade;
        public CustomText Level;
    }

    public InfoBySortContainer InfoBySort;

    CompositeDisposable _disposable = new CompositeDisposable();

    public HeroData HeroData { get; private set; }
    public bool IsDirty { get; private set; }
    public MyEnum.RaidGameReadyHeroIconStateType RaidGameReadyHeroIconStateType { get; private set; }

    MyEnum.HEROSORT_TYPE _heroSortType;
    int _combatPower;
    /// <summary>
    /// -1 means no player is assigned and the tag text is empty.
    /// </summary>
    int _playerNumber = -1;

    public void Clear() {
        HeroData = null;
        _playerNumber = -1;
        PlayerNumberText.text = string.Empty;
        CanvasGroup.alpha = 0f;
    }

    public void SetData(HeroData heroData) {
        // Marks the slot dirty for a different hero, or when the same hero's power changed, for
        // example from 1200 to 1250.
        if (HeroData != heroData || _combatPower != heroData.CombatPower.Value) {
            IsDirty = true;
            _combatPower = heroData.CombatPower.Value;
        }

        HeroData = heroData;

        // Hides the slot until UpdateDisplayedItem redraws it, so old contents are never shown.
        if (IsDirty) {
            CanvasGroup.alpha = 0f;
        }
    }

    /// <summary>
    /// playerNumber starts at zero: 0 shows "P1" in the first RAID_PLAYER_COLORS entry. The text is
    /// rewritten only when the number changes.
    /// </summary>
    public void UpdateState(MyEnum.RaidGameReadyHeroIconStateType raidGameReadyHeroIconStateType, int playerNumber = -1) {
        if (playerNumber == -1) {
            PlayerNumberText.text = string.Empty;
        } else {
            if (_playerNumber != playerNumber) {
                PlayerNumberText.text = string.Format("P{0}", playerNumber + 1);
                PlayerNumberText.color = ConstVar.RAID_PLAYER_COLORS[playerNumber];
            }
        }
        _playerNumber = playerNumber;

        // If the icon does not exist yet, UpdateDisplayedItem applies the stored state later.
        if (RaidGameReadyHeroIconStateType != raidGameReadyHeroIconStateType) {
            RaidGameReadyHeroIconStateType = raidGameReadyHeroIconStateType;
            UpdateStateUI();
        }
    }

    public void UpdateStateUI() {
        if (HeroIcon != null) {
            // Any state other than Selectable dims the icon, and only Selected shows it as
            // selected.
            HeroIcon.AlphaCover = RaidGameReadyHeroIconStateType != MyEnum.RaidGameReadyHeroIconStateType.Selectable;
            HeroIcon.Selected = RaidGameReadyHeroIconStateType == MyEnum.RaidGameReadyHeroIconStateType.Selected;
        }
    }

    public void UpdateHeroSortType(MyEnum.HEROSORT_TYPE heroSortType) {
        if (_heroSortType != heroSortType) {
            IsDirty = true;
        }
        _heroSortType = heroSortType;
    }

    public void UpdateDisplayedItem() {
        // IsDirty is cleared before the redraw, so a new change made later causes another redraw.
        if (!IsDirty || HeroData == null) return;
        IsDirty = false;

        if (HeroIcon == null) {
            HeroIcon = Instantiate(HeroIconPrefab, HeroIconContainer.transform);
            HeroIcon.Button.enabled = false;
            HeroIcon.EnableClickTooltip = false;
        }

        // The icon is set up again only when the hero changes, so the same icon is reused across
        // updates.
        if (HeroIcon.HeroId != HeroData.HeroId) {
            HeroIcon.Init(HeroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, true, true);
        }

        UpdateStateUI();
        SetInfoText();

        // Each Up/Down pair shows its own stat. NONE and CombatPowerUp show combat power, and any
        // other sort type shows no stat label.
        InfoBySort.Hp.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.HpDown || _heroSortType == MyEnum.HEROSORT_TYPE.HpUp);
        InfoBySort.AttackPower.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.AttackPowerDown || _heroSortType == MyEnum.HEROSORT_TYPE.AttackPowerUp);
        InfoBySort.Speed.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.SpeedDown || _heroSortType == MyEnum.HEROSORT_TYPE.SpeedUp);
        InfoBySort.EvolveGrade.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.EvolveGradeDown || _heroSortType == MyEnum.HEROSORT_TYPE.EvolveGradeUp);
        InfoBySort.Level.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.LevelDown || _heroSortType == MyEnum.HEROSORT_TYPE.LevelUp);
        InfoBySort.CombatPower.SetActive(_heroSortType == MyEnum.HEROSORT_TYPE.NONE || _heroSortType == MyEnum.HEROSORT_TYPE.CombatPowerUp);

        CanvasGroup.alpha = 1f;
    }

    void SetInfoText() {
        if (HeroData == null) {
            InfoBySort.Container.SetActive(false);
        } else {
            InfoBySort.Hp.text = HeroData.Stat.Value.Hp.ToString();
            InfoBySort.AttackPower.text = HeroData.Stat.Value.Atk.ToString();
            // Speed is shown as 1000 divided by Spd with one decimal, so Spd 400 shows "2.5".
            InfoBySort.Speed.text = string.Format("{0:F1}", 1000d / HeroData.Stat.Value.Spd);
            InfoBySort.EvolveGrade.text = HeroData.EvolveGrade.Value.ToString();
            InfoBySort.Level.text = HeroData.Level.Value.ToString();
            InfoBySort.CombatPower.text = HeroData.CombatPower.Value.ToString();
            InfoBySort.Container.SetActive(true);
        }
    }
}
