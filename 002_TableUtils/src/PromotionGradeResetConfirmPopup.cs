/*
 * Asks the player to confirm resetting a hero's promotion grade, showing hero icons before and
 * after, the promotion material icons, and the gold cost on the confirm button. Data arrives as
 * four elements: the hero, a JSON array of material ids, the gold amount and a callback. Confirm
 * runs the callback and then closes the popup; cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using UniRx;

public class PromotionGradeResetConfirmPopup : PopupBase
{
    public PrefabAttacher BeforeHeroIconAttacher;
    public PrefabAttacher AfterHeroIconAttacher;
    public CustomText MessageText;
    public CostButton ConfirmButton;
    public ExtendButton CancelButton;
    public PromotionMaterialIcon[] PromotionMaterialIcons;
    private Action _onConfirm;

    void OnEnable()
    {
        // Both subscriptions end on disable, so each enable adds a fresh pair of handlers without
        // stacking them on old ones.
        ConfirmButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            if (_onConfirm != null)
                _onConfirm();

            ClosePopup();
        }).AddTo(this);

        CancelButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            ClosePopup();
        }).AddTo(this);
    }

    protected override void ApplyData()
    {
        HeroData heroData = (HeroData)_data[0];
        JSONArray promotionMaterials = (JSONArray)_data[1];
        int gold = (int)_data[2];
        _onConfirm = (Action)_data[3];

        BeforeHeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, true, true);
        BeforeHeroIconAttacher.Get<HeroIcon>().EnableClickTooltip = true;

        // Copies the hero's first six equipment slots and nine skill levels into plain arrays for
        // the after icon, so the hero's lists must hold at least that many entries.
        JSONNode[] equipmentItems = new JSONNode[6];
        for (int i = 0; i < 6; i++)
            equipmentItems[i] = heroData.Equipments[i].Value;

        int[] skillLevels = new int[9];
        for (int i = 0; i < 9; i++)
            skillLevels[i] = heroData.SkillLevels[i].Value;

        // The after icon is built from the hero's individual values instead of the hero object,
        // with one argument fixed at 0.
        AfterHeroIconAttacher.Get<HeroIcon>().Init(heroData.HeroIndex, heroData.CostumeId.Value, heroData.CostumeIndex, heroData.EvolveGrade.Value, heroData.TranscendenceGrade.Value, 0, heroData.Level.Value,
        false, equipmentItems, skillLevels, heroData.Runes.Value, null, MyEnum.HEROICON_TYPE.ONLY_ILEP, true, true);

        AfterHeroIconAttacher.Get<HeroIcon>().EnableClickTooltip = true;

        for (int i = 0; i < PromotionMaterialIcons.Length; ++i)
        {
            PromotionMaterialIcon icon = PromotionMaterialIcons[i];
            // Only as many icons as there are materials are shown. For example, four icons and two
            // materials show icons 0 and 1 and hide 2 and 3, and materials beyond the icon count
            // are not shown.
            bool active = i < promotionMaterials.Count;
            icon.gameObject.SetActive(active);

            if (active == false)
                continue;

            JSONNode material = promotionMaterials[i];
            icon.EnableClickTooltip = true;
            // Each material node is read as a string id.
            icon.Init((string)material);
        }

        MessageText.text = "{PromotionGradeResetConfirmMessage}";

        ConfirmButton.SetCost(gold, MyEnum.CostType.Gold);
    }
}
