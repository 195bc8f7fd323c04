/*
 * Shows a confirmation popup for raising one equipment item by a single level at once, then sends
 * the request. ApplyData takes the equipment JSON node from the popup data and builds a copy with
 * Level raised by one. UpdateUI fills a before and an after icon and level label from those two
 * nodes, and prices the cost button in magic gems. Pressing the cost button sends the reinforce
 * request by the item's Id. On reply it hides this panel, clears the selection in an open
 * EquipmentReinforcePopup and opens the result popup with the raised node. When that result popup
 * closes below max level, it presses the reinforce popup's instant button again, so the flow can
 * repeat.
 */
using UniRx;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentInstantReinforceConfirmPopup : PopupBase
{
    public PrefabAttacher EquipmentIconAttacher_Before;
    public CustomText LevelText_Before;

    public PrefabAttacher EquipmentIconAttacher_After;
    public CustomText LevelText_After;

    public ExtendButton CancelButton;
    public PrefabAttacher CostButtonAttacher;

    /// <summary>
    /// The node passed in is the before side; the after side is a copy of it with Level one higher,
    /// and it also feeds the max-level check and the result popup.
    /// </summary>
    private JSONNode _jEquipmentInfo_Before;
    private JSONNode _jEquipmentInfo_After;
    private EquipmentIcon _equipmentIcon_Before;
    private EquipmentIcon _equipmentIcon_After;

    /// <summary>
    /// Both icons are resolved here, before ApplyData runs, so UpdateUI can Init them right away.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _equipmentIcon_Before = EquipmentIconAttacher_Before.Get<EquipmentIcon>();
        _equipmentIcon_Before.EnableClickTooltip = true;
        _equipmentIcon_After = EquipmentIconAttacher_After.Get<EquipmentIcon>();
        _equipmentIcon_After.EnableClickTooltip = true;
    }

    protected override void ApplyData()
    {
        base.ApplyData();

        _jEquipmentInfo_Before = (JSONNode)_data[0];
        _jEquipmentInfo_After = _jEquipmentInfo_Before.Copy();
        // Example: a node with Level 7 gives an after copy with Level 8, so the labels read 7 and
        // 8.
        _jEquipmentInfo_After["Level"].AsInt += 1;

        UpdateUI();

        // The button handlers are wired in ApplyData, after the nodes they read exist, and
        // TakeUntilDestroy ends them with this popup.
        CostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.EquipmentInstantReinforce_AsObservable(_jEquipmentInfo_Before["Id"].Value)
                    .Subscribe(__ =>
                    {
                        // This confirmation panel is hidden first, so the result popup opens in
                        // its place.
                        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
                        EquipmentReinforcePopup erp = MonoBehaviourSingleton<DialogManager>.Instance
                            .GetPopupWindow("EquipmentReinforcePopup").GetComponentInChildren<EquipmentReinforcePopup>();
                        // The reinforce popup may not be open; each use of erp is null-checked so
                        // the flow still completes without it.
                        if (erp != null)
                        {
                            erp.ClearAllSelection();
                        }
                        PopupWindow.PopupCreateData popupCreateData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON, null,
                            rewardAllInClose: false,
                            rewardTextConvertCoin: false,
                            oneHeroRewardEffectType: MyEnum.OneHeroRewardEffectType.None,
                            appearTime: 0.0f,
                            goldModeConvertedRewardGrade: 0.0f,
                            equipments: null,
                            isShownCharacterNameAtOneHeroRewardPopup: true,
                            isShownEquipmentConvertedStoneAtOneHeroRewardPopup: true,
                            useBlock: true,
                            blockCloseByTouch: true);
                        popupCreateData._onCloseCallback = () =>
                        {
                            // The max-level test uses the after node's level, transcendence grade,
                            // rarity and slot, that is, the level the item now has.
                            bool isMaxLevel = Util.IsMaxEquipmentLevel(
                                _jEquipmentInfo_After["Level"].AsInt,
                                _jEquipmentInfo_After["TranscendenceGrade"].Value,
                                _jEquipmentInfo_After["EquipmentStatInfo"]["Rarity"].Value,
                                (MyEnum.EquipmentSlot)_jEquipmentInfo_After["EquipmentStatInfo"]["EquipmentSlot"].AsInt
                            );
                            if (erp != null && !isMaxLevel)
                            {
                                // Invoking the reinforce popup's InstantReinforceButton restarts
                                // this confirmation flow for the next level.
                                erp.InstantReinforceButton.onClick.Invoke();
                            }
                        };
                        // The raised node is passed as the result popup's only data item, which it
                        // reads as _data[0].
                        MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentInstantReinforceResultPopup",
                            "{EquipmentInstantReinforce_SucceededTitle}", new object[] { _jEquipmentInfo_After }, popupCreateData, true);
                    });
            });

        CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false));
    }

    private void UpdateUI()
    {
        // Does nothing while _isApplyDataComplete is false.
        if (!_isApplyDataComplete) return;

        _equipmentIcon_Before.Init(_jEquipmentInfo_Before, false);
        _equipmentIcon_After.Init(_jEquipmentInfo_After, false);
        string equipmentIndex_Before = _equipmentIcon_Before.EquipmentIndex;
        string equipmentIndex_After = _equipmentIcon_After.EquipmentIndex;

        LevelText_Before.SetText("{Lv.}", _equipmentIcon_Before.Level);
        LevelText_After.SetText("{Lv.}", _equipmentIcon_After.Level);

        string evolveGrade = _jEquipmentInfo_Before["EquipmentStatInfo"]["EvolveGrade"].Value;

        // The price depends only on the before node's EvolveGrade: that grade picks a row in
        // EquipmentInstantLevelUpInfo, whose MagicGemCostIndex is looked up in MagicGemCostInfo.
        // The level plays no part.
        int cost = TableUtils.Tables.MagicGemCostInfo.GetCost(JSONManager.GetSJObject("EquipmentInstantLevelUpInfo", true)[evolveGrade]["MagicGemCostIndex"].Value);

        CostButtonAttacher.Get<CostButton>().SetCost(cost, MyEnum.CostType.MagicGem);
    }
}
