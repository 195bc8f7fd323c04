/*
 * Sets up a popup that chooses between continuous play and background play for a PvE stage.
 * ApplyData passes a separate object array to each of the two sub-panels. From the second array it
 * also keeps the game mode, the stage index and the selected heroes. On enable, it fills a tile
 * list with the player's heroes, shows the stage's representative enemy and compares the summed
 * combat power against the stage's final combat power. It then forwards the comparison result to
 * the start panel. A tab event toggles which sub-panel is visible.
 */
using SimpleJSON;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ContinuousBackgroundPopup : PopupBase
{
    /// <summary>
    /// Serializable so its references can be assigned in the inspector as one group.
    /// </summary>
    [Serializable]
    public struct HeroInfoContainer_
    {
        public TileList TileList;
        public HeroIcon EnemyHeroIcon;
        public CustomText EnemyCombatPowerText;
        public CombatPowerContainer MyHeroesCombatPowerContainer;
        public CustomText DifficultyText;
    }

    public TabList TabList_;
    public ContinuousGameConditionPanel ContinuousGameConditionPanel_;
    public BackgroundPlayStartPanel BackgroundPlayStartPanel_;
    public HeroInfoContainer_ HeroInfoContainer;

    MyEnum.GAME_MODE _gameMode;
    string _pveGameIndex;
    JSONArray _jSelectedHeroes;

    protected override void ApplyData()
    {
        base.ApplyData();
        ContinuousGameConditionPanel_.MyApplyData((object[])_data[0]);
        BackgroundPlayStartPanel_.MyApplyData((object[])_data[1]);
        // The start panel's array is also read here: index 0 is the game mode, 1 is the stage
        // index and 4 is the selected-hero JSON array.
        var dataObjects = (object[])_data[1];
        _gameMode = (MyEnum.GAME_MODE)dataObjects[0];
        _pveGameIndex = (string)dataObjects[1];
        _jSelectedHeroes = (JSONArray)dataObjects[4];
    }

    protected override void Awake()
    {
        base.Awake();

        ContinuousGameConditionPanel_.MyAwake();
        BackgroundPlayStartPanel_.MyAwake();

        HeroInfoContainer.TileList.Init();
    }

    void OnEnable()
    {
        // Enable can fire before ApplyData has run; the fields below would be unset then.
        if (!_isApplyDataComplete)
        {
            return;
        }

        int myCombatPower = 0;
        int count = 0;
        HeroInfoContainer.TileList.Clear();
        // Each hero Id is looked up in the account data, so an Id missing there would leave
        // myHeroData unusable.
        foreach (JSONNode jHero in _jSelectedHeroes)
        {
            HeroData myHeroData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(jHero["Id"].Value);
            myCombatPower += myHeroData.CombatPower.Value;

            // Tiles are fetched by position, so the tile order follows the order of the
            // selected-hero array.
            HeroIconAndCombatPower combatUnitHeroIcon = HeroInfoContainer.TileList.GetItem<HeroIconAndCombatPower>(count, true);
            combatUnitHeroIcon.Init(myHeroData);
            ++count;
        }
        HeroInfoContainer.TileList.UpdateLayout();


        // 대표 히어로
        string representativeHeroIndex = TableUtils.Tables.PveGameInfo.GetRepresentativeEnemyHeroIndex(_pveGameIndex);
        // 대표 히어로의 스킬 레밸
        int skillLevel = TableUtils.Tables.PveGameInfo.Get(_pveGameIndex, "EnemySkillLevel").AsInt;

        // 대표 히어로의 액티브 스킬 개수
        int count_ActiveSkill = TableUtils.Tables.HeroInfo.GetActiveSkillCount(representativeHeroIndex);
        // 대표 히어로의 모든 스킬 레밸
        int[] arr_SkillLevel = Enumerable.Repeat(skillLevel, count_ActiveSkill).ToArray();

        HeroInfoContainer.EnemyHeroIcon.Init(
                representativeHeroIndex,
                string.Empty,
                string.Empty,
                JSONManager.GetSJObject("PveGameInfo")[_pveGameIndex]["EnemyEvolveGrade"].AsInt,
                0,
                JSONManager.GetSJObject("PveGameInfo")[_pveGameIndex]["EnemyPromotionGrade"].AsInt,
                JSONManager.GetSJObject("PveGameInfo")[_pveGameIndex]["EnemyHeroLevel"].AsInt + 0,
                false,
                SkillLevelsOfStatTypes: arr_SkillLevel,
                callback: null,
                heroIconType: MyEnum.HEROICON_TYPE.ONLY_ILE,
                button_OnClickPopup: true,
                touchHoldPopup: true
                );

        var raidCombatPower = TableUtils.Tables.PveGameInfo.GetFinalCombatPower(_pveGameIndex);
        HeroInfoContainer.EnemyCombatPowerText.SetText(raidCombatPower.ToString());

        // Init must run before the difficulty color is read, because the color is copied from this
        // container's CombatPower text.
        MyEnum.CombatPowerCompareResult compareResult = HeroInfoContainer.MyHeroesCombatPowerContainer.Init(_gameMode, myCombatPower, raidCombatPower, false);
        if (compareResult == MyEnum.CombatPowerCompareResult.Tie)
        {
            HeroInfoContainer.DifficultyText.SetText(string.Empty);
        }
        else
        {
            // Produces a localization key such as "{GameReady_" followed by the enum name and "}";
            // on a tie the text is cleared and its color is left as it was.
            HeroInfoContainer.DifficultyText.SetText("{GameReady_" + compareResult.ToString() + "}");
            HeroInfoContainer.DifficultyText.color = HeroInfoContainer.MyHeroesCombatPowerContainer.CombatPower.color;
        }

        ContinuousGameConditionPanel_.MyOnEnable();
        BackgroundPlayStartPanel_.MyOnEnable(compareResult);
    }

    void OnClickTabList(string eventValue)
    {
        // Any tab value other than "ContinuousGame" shows the background start panel.
        if (eventValue == "ContinuousGame")
        {
            ContinuousGameConditionPanel_.SetActive(true);
            BackgroundPlayStartPanel_.SetActive(false);
        }
        else
        {
            ContinuousGameConditionPanel_.SetActive(false);
            BackgroundPlayStartPanel_.SetActive(true);
        }
    }

    public void MyClosePopup()
    {
        ClosePopup();
    }
}
