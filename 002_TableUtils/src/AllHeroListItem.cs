using System;
using MyEnum;
using UnityEngine;
using UnityEngine.UI;

public class AllHeroListItem : CustomLayoutItem, IDisplayedListItem
{
    public HeroIcon HeroIcon;
    public Toggle CheckBoxToggle;
    public GameObject NewMark;
    public CustomText UpdatedAtText;

    public HeroData HeroData { get; private set; }
    public AllHeroItem_SelectType SelectType { get; private set; }
    private Func<string, AllHeroItem_SelectType> _funcGetSelectType;
    private Action<string, AllHeroItem_SelectType> _onSelectTypeChanged;

    protected override void Awake()
    {
        base.Awake();
        HeroIcon.EnableClickTooltip = false;
        HeroIcon.OverrideOnClick(OnClickThisButton);
    }

    public void SetData(HeroData heroData, int index, bool isNew, DateTime updatedAt,
        Func<string, AllHeroItem_SelectType> funcGetSelectType,
        Action<string, AllHeroItem_SelectType> onSelectTypeChanged)
    {
        HeroData = heroData;
        _funcGetSelectType = funcGetSelectType;
        _onSelectTypeChanged = onSelectTypeChanged;
        transform.SetSiblingIndex(index);
        NewMark.SetActive(isNew);
        UpdatedAtText.text = updatedAt.ToLocalTime().ToString(Util.FormatTranslationString("TooltipServerClock_DateFormat"));
    }

    public void UpdateDisplayedItem()
    {
        if (HeroData == null)
            return;

        HeroIcon.Init(HeroData, HEROICON_TYPE.ONLY_ILE);
        UpdateSelectType();
    }

    public void UpdateSelectType()
    {
        if (HeroData == null)
            return;

        SelectType = _funcGetSelectType(HeroData.HeroId);
        CheckBoxToggle.isOn = SelectType == AllHeroItem_SelectType.Selected;
    }

    private void OnClickThisButton()
    {
        if (HeroData == null)
            return;

        var newSelectType = SelectType == AllHeroItem_SelectType.Selected ? AllHeroItem_SelectType.Selectable : AllHeroItem_SelectType.Selected;
        if (_onSelectTypeChanged != null)
            _onSelectTypeChanged(HeroData.HeroId, newSelectType);
        UpdateSelectType();
    }
}
