/*
 * Drives one hero skill slot in a list. Init resolves the slot's skill and its costume-dependent
 * direction entry from the JSON tables, hides the item when the hero or skill is missing, and
 * seeds SkillLevel. While the item is enabled, every SkillLevel change reruns UpdateUI, which
 * fills in the name, description, icon, level text and max/reinforce state. Clicking, or calling
 * the static helpers, opens a TooltipManager skill tooltip comparing combat-power rates now and
 * after the next level. ShowLevelUpTextEffect floats one text per description factor over the
 * icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;
using UnityEngine.EventSystems;
using UniRx;
using System;



public class HeroSkillListItem : MonoBehaviour
{
	[SerializeField] public Text SkillName;
	[SerializeField] public Text Level;
	[SerializeField] public GameObject MaxLevelImage;
    [SerializeField] public AtlasRawImage SkillIcon;
	[SerializeField] public GameObject LevelUpEffect;
    [SerializeField] public ExtendButton ReinforceSkillButton;
    [SerializeField] public CustomText DescByLevelUpTextPrefab;
    [SerializeField] public RectTransform RT_DescByLevelUpTextPrefab;
    [SerializeField] public CustomText MainFunction;

    public bool UseReinforceSkillButton = true;
    /// <summary>
    /// Any change to Value, from Init or elsewhere, reaches UpdateUI through the subscription made
    /// in OnEnable.
    /// </summary>
    public ReactiveProperty<int> SkillLevel = new ReactiveProperty<int>(1);

    public int SlotIndex { get; private set; }
    /// <summary>
    /// Holds the skill index whose icon was last requested, so the atlas is only asked again when
    /// the skill changes.
    /// </summary>
    string _assetName = string.Empty;
    string _skillIndex = string.Empty;
    string _skillDirectionIndex = string.Empty;
    HeroData _heroData;
    JSONNode _skillInfo;  // skillIndex로 뽑아낸
    JSONNode _skillDirectionInfo;  // skillDirectionIndex로 뽑아낸


    void Awake()
	{
	}

	void OnEnable()
    {
        // Reset so an effect left on from an earlier showing does not replay on re-enable.
        LevelUpEffect.SetActive(false);

		// 가이드 퀴스트
		ReinforceSkillButton.SetGuideTag("Skill" + (SlotIndex+1) + "Up");

        // 스킬 레벨 변경 콜백
        SkillLevel
            .TakeUntilDisable(this)
            .Subscribe(selectedSkillPoint => {
                // A ReactiveProperty emits its current value on subscribe, so this also refreshes
                // once on enable; TakeUntilDisable ends the subscription on disable, so
                // re-enabling does not stack handlers.
                UpdateUI();
            })
            .AddTo(this);
	}

    // 초기화
    public void Init(HeroData heroData, int slotIndex)
    {
        _heroData = heroData;
        SlotIndex = slotIndex;

		// A null hero hides the item, but SlotIndex is still stored first.
		if (_heroData == null)
		{
			gameObject.SetActive(false);
			return;
		}

        _skillIndex = _heroData.GetActiveSkillIndex(SlotIndex);
        // Name and image come from the direction entry keyed by skill plus costume, while the
        // description comes from SkillInfo.
        _skillDirectionIndex = Util.GetSkillDirectionIndex_BySkillAndCostume(_skillIndex, _heroData.CostumeIndex);
		if(string.IsNullOrEmpty(_skillIndex))
		{
			gameObject.SetActive(false);
			return;
		}
		_skillInfo = JSONManager.GetSJObject("SkillInfo", true)[_skillIndex];
        _skillDirectionInfo = JSONManager.GetSJObject("SkillDirectionInfo", true)[_skillDirectionIndex];
		// Activated before SkillLevel is set, because UpdateUI returns early while the object is
		// inactive.
		gameObject.SetActive(true);

		SkillLevel.Value = _heroData.GetActiveSkillLevel(SlotIndex);

        // Called directly because a ReactiveProperty does not emit when the new value equals the
        // old one.
        UpdateUI();
    }

    // UI갱신
    void UpdateUI()
    {
        if (gameObject.activeSelf == false || _heroData == null)
            return;
        MainFunction.SetText(_skillInfo["SkillMainFunctionDesc"].Value);
        SkillName.text = _skillDirectionInfo["Name"];
        if (_assetName != _skillIndex)
        {
            Singleton<TextureAtlasManager>.Instance.GetSkillImage(_skillDirectionInfo["Image"], SkillIcon, true);
            _assetName = _skillIndex;
        }
        int mLevel = HeroData.GetMaxSkillLevel();
        // With a max of 10: level 10 shows the max image and hides the reinforce button; level 9
        // shows the button only if UseReinforceSkillButton is set.
        var isMax = SkillLevel.Value >= mLevel;
		
        Level.text = Util.FormatTranslationString("Lv./", SkillLevel.Value, mLevel);
        MaxLevelImage.SetActive(isMax);
        ReinforceSkillButton.gameObject.SetActive(UseReinforceSkillButton && !isMax);
    }

    public void ShowEffect()
    {
        // Turning the effect off and on restarts it even if it is already playing.
        LevelUpEffect.SetActive(false);
        LevelUpEffect.SetActive(true);
    }

    /// <summary>
    /// Expects param[1] to be an int level; the factor list comes from the cached _skillInfo of
    /// this slot.
    /// </summary>
    IEnumerator ShowLevelUpTextEffect(object[] param)
    {
        ShowEffect();

        string skillIndex = (string)param[0];
        int skillLevel = (int)param[1];

        var jAry = _skillInfo["SkillFactorIndicesForDesc"].AsArray;
        foreach (JSONNode skillFactorIndex in jAry)
        {
            var ct = Instantiate<CustomText>(DescByLevelUpTextPrefab);
            ct.gameObject.transform.SetParent(SkillIcon.gameObject.transform, false);

            string desc = Util.DecodeDescription(JSONManager.GetSJObject("SkillFactorInfo", true)[skillFactorIndex.Value], "DescriptionBySkillLevelUp", skillLevel);
            ct.text = desc;

            ct.gameObject.SetActive(true);
            // Each text tweens over 1.4 seconds to 55 units above the reference transform's local
            // position.
            UITween.MoveToLocalPosition(ct.gameObject, RT_DescByLevelUpTextPrefab.localPosition + new Vector3(0, 55, 0), 1.4f);

            // Texts are spaced 0.5 seconds apart; each is destroyed 1.3 seconds after its wait
            // ends, 1.8 seconds after it appears.
            yield return new WaitForSeconds(0.5f);
            Destroy(ct.gameObject, 1.3f);
        }
    }

    public void OnClick()
    {
		ShowSkillTooltip(_heroData, _skillIndex, SkillLevel.Value, SlotIndex);
    }


    //
    // Static
    //
    public static void ShowSkillTooltip(HeroData heroData, string skillIndex, int skillLevel, int skillSlotIndex)
    {
	    int nextLevel = 0;
        double combatPowerUpRate = 0;
        double combatPowerUpRateAfter = 0;
        // Both rates start out equal, so at max level the tooltip shows nextLevel 0 and no gain.
        combatPowerUpRate = combatPowerUpRateAfter = heroData.GetCombatPowerUpRateOfSkill(skillSlotIndex);
        // The max check reads the hero's stored level for the slot, while nextLevel is built from
        // the skillLevel argument.
        if(heroData.GetActiveSkillLevel(skillSlotIndex) < HeroData.GetMaxSkillLevel())
        {
            nextLevel = skillLevel + 1;
            combatPowerUpRateAfter = heroData.GetCombatPowerUpRateOfSkill_AfterSkillLevelUp(skillSlotIndex);
        }
		string skillDirectionIndex = Util.GetSkillDirectionIndex_BySkillAndCostume(skillIndex, heroData.CostumeIndex);
        MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipSkill(skillIndex, skillDirectionIndex, skillLevel, nextLevel, combatPowerUpRate, combatPowerUpRateAfter, heroData.EvolveGrade.Value, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject, false);
    }


	public static void ShowPassiveSkillTooltip(HeroData heroData, string skillIndex, int skillLevel)
	{
	    int combatPower = 0;
	    int combatPowerAfter = 0;
        int evolveGrade = 0;
	    // A null hero is allowed here: combat power and evolve grade stay 0 and the costume index
	    // is an empty string.
	    if (heroData != null)
	    {
	        combatPower = heroData.GetCombatPower();
		    combatPowerAfter = combatPower;
            evolveGrade = heroData.EvolveGrade.Value;
        }
		string skillDirectionIndex = Util.GetSkillDirectionIndex_BySkillAndCostume(skillIndex, heroData != null ? heroData.CostumeIndex : string.Empty);
		// Passes total combat power in the rate slots and 0 as the next level, so no level-up
		// comparison is shown.
		MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipSkill(skillIndex, skillDirectionIndex, skillLevel, 0, combatPower, combatPowerAfter, evolveGrade, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject, false);
	}


}
