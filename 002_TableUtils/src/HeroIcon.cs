using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HeroIcon : MonoBehaviour
{
    public ExtendButton Button;
    public CustomText Level;
    public CustomText EvolveGradeText;
    public GameObject SelectedObject;
    public GameObject AlphaCoverObject;

    public bool EnableClickTooltip = true;
    public bool EnableSubscribeToHeroData;
    public int BonusLevel;

    public string HeroId { get; private set; }

    private string _heroIndex;
    private Action _onClick;

    public bool Selected
    {
        get { return SelectedObject.activeSelf; }
        set { SelectedObject.SetActive(value); }
    }

    public bool AlphaCover
    {
        get { return AlphaCoverObject.activeSelf; }
        set { AlphaCoverObject.SetActive(value); }
    }

    private void Awake()
    {
        Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onClick != null)
                _onClick();
            else if (EnableClickTooltip)
                ShowTooltipHero(gameObject);
        });
    }

    public void Init(HeroData heroData, MyEnum.HEROICON_TYPE heroIconType, bool setTouchEvent = true, bool isFullyRate = true, bool textureLoaded = false, bool isShowRarityBG = false, bool isShowTransAdd = false)
    {
        Set(heroData.HeroIndex, heroData.HeroId, heroData.EvolveGrade.Value, heroData.Level.Value, heroIconType);
    }

    public void Init(string heroIndex, string costumeId, string costumeIndex, int evolveGrade, int transcendenceGrade, int promotionGrade, int level, bool isFullyRate = false, JSONNode[] equipments = null, int[] skillLevels = null, JSONArray runes = null, HeroReferer heroReferer = null, MyEnum.HEROICON_TYPE heroIconType = MyEnum.HEROICON_TYPE.ONLY_ILEP, bool doAutoDisable = true, bool enableClickTooltip = true, bool textureLoaded = false)
    {
        EnableClickTooltip = enableClickTooltip;
        Set(heroIndex, string.Empty, evolveGrade, level, heroIconType);
    }

    public void Init(string heroIndex, string costumeId, string costumeIndex, int evolveGrade, int transcendenceGrade, int promotionGrade, int level, bool isFullyRate, int[] SkillLevelsOfStatTypes, Action callback = null, MyEnum.HEROICON_TYPE heroIconType = MyEnum.HEROICON_TYPE.ONLY_ILEP, bool button_OnClickPopup = true, bool touchHoldPopup = true)
    {
        EnableClickTooltip = button_OnClickPopup;
        Set(heroIndex, string.Empty, evolveGrade, level, heroIconType);
        if (callback != null)
            callback();
    }

    public void Init(string heroIndex, string costumeIndex, int evolveGrade, int transcendenceGrade, int promotionGrade, int level, JSONNode[] equipments, int[] skillLevels, JSONArray runes, HeroReferer heroReferer, MyEnum.HEROICON_TYPE heroIconType)
    {
        Set(heroIndex, string.Empty, evolveGrade, level, heroIconType);
    }

    public void InitAsUnknown(int evolveGrade, int transcendenceGrade, int promotionGrade, int level, MyEnum.HEROICON_TYPE heroIconType)
    {
        Set(string.Empty, string.Empty, evolveGrade, level, heroIconType);
        Level.text = "?";
    }

    public void OverrideOnClick(Action onClick)
    {
        _onClick = onClick;
    }

    public void SetGuideTag(string guideTag)
    {
        Button.SetGuideTag(guideTag);
    }

    public void ShowTooltipHero(GameObject trigger)
    {
        if (string.IsNullOrEmpty(_heroIndex))
            return;
        MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(DynamicItemName.GetName("Hero", _heroIndex, false), string.Empty, trigger ?? gameObject);
    }

    private void Set(string heroIndex, string heroId, int evolveGrade, int level, MyEnum.HEROICON_TYPE heroIconType)
    {
        _heroIndex = heroIndex;
        HeroId = heroId;
        Level.SetText("{Lv.}", level + BonusLevel);
        Level.SetActive(heroIconType != MyEnum.HEROICON_TYPE.ONLY_I && heroIconType != MyEnum.HEROICON_TYPE.ONLY_IE);
        EvolveGradeText.text = evolveGrade.ToString();
        EvolveGradeText.SetActive(heroIconType != MyEnum.HEROICON_TYPE.ONLY_I);
    }
}
