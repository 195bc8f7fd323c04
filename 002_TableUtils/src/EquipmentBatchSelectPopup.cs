/*
 * A popup that picks equipment in bulk by filtering on rarity, slot type and evolve grade.
 * ApplyData unpacks the caller's payload and chooses which saved-setting keys to use. OnEnable
 * then builds the three toggle groups from saved backtick-separated bool strings, falling back to
 * config defaults, and wires the toggles and buttons. Each toggle change runs UpdateUI, which
 * keeps the equipment whose rarity, slot and grade are all checked, shows the count and saves the
 * toggle states. Confirm passes the matching Ids to the callback. While _parentType is still None,
 * OnEnable and UpdateUI do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System;
using System.Linq;
using UniRx;

[ExecuteInEditMode]
public class EquipmentBatchSelectPopup : PopupBase
{
    protected override void ApplyData()
    {
        base.ApplyData();

        // The payload order is fixed: callback, then parent type, then equipment list. A wrong
        // type at any index makes the cast throw.
        _onConfirm = (Action<HashSet<string>>)_data[0];
        _parentType = (ParentType)_data[1];
        _equipments = (List<JSONNode>)_data[2];

        // Each parent type stores its toggle state under its own keys. Any other type leaves the
        // keys unchanged.
        if (_parentType == ParentType.AllEquipmentList)
        {
            _keyRarity = "Setting_EquipmentBatchSell_RarityToggles";
            _keySlotType = "Setting_EquipmentBatchSell_SlotTypeToggles";
            _keyEvolveGrade = "Setting_EquipmentBatchExtract_EvolveGradeToggles";
        }
        else if (_parentType == ParentType.SubInventory)
        {
            _keyRarity = "Setting_EquipmentSubInventoryBatchSelect_RarityToggles";
            _keySlotType = "Setting_EquipmentSubInventoryBatchSelect_SlotTypeToggles";
            _keyEvolveGrade = "Setting_EquipmentSubInventoryBatchSelect_EvolveGradeToggles";
        }
    }

    private void OnEnable()
    {
        if (_parentType == ParentType.None)
            return;

        // Each of these defaults is a backtick-separated list of bools, one per toggle in its
        // group.
        var jconfigSellOption = TableUtils.Tables.UserConfigInfo.GetJson("EquipmentSellDefaultOptions");
        var defaultRairty = jconfigSellOption["Rarity"].Value;
        var defaultSlotType = jconfigSellOption["SlotType"].Value;
        var defaultEvolveGrade = jconfigSellOption["EvolveGrade"].Value;

        // Saved strings are split on '`' and each piece goes through bool.Parse, so "True`False"
        // gives [true, false]. A piece that is not True or False throws FormatException.
        var rarityToggleList = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keyRarity, defaultRairty).Split(new char[] { '`' }).Select(bool.Parse).ToList();
        var slotToggleList = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keySlotType, defaultSlotType).Split(new char[] { '`' }).Select(bool.Parse).ToList();
        var evolveGradeToggleList = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString(_keyEvolveGrade, defaultEvolveGrade).Split(new char[] { '`' }).Select(bool.Parse).ToList();

        // The defaults are parsed separately so a saved list shorter than its group can be padded
        // per index.
        var defaultRariryToggleList = defaultRairty.Split(new char[] { '`' }).Select(bool.Parse).ToList();
        var defaultSlotToggleList = defaultSlotType.Split(new char[] { '`' }).Select(bool.Parse).ToList();
        var defaultEvolveGradeToggles = defaultEvolveGrade.Split(new char[] { '`' }).Select(bool.Parse).ToList();

        RarityToggleTileList.Clear();
        RarityToggleTileList.Init();
        // Only these two rarities get toggles, so saved positions 0 and 1 mean Rare and Uncommon.
        var rarityList = new List<MyEnum.EquipmentRarityType>() { MyEnum.EquipmentRarityType.Rare, MyEnum.EquipmentRarityType.Uncommon };
        for (var i = 0; i < rarityList.Count; i++)
        {
            var rarity = rarityList[i];
            var toggle = RarityToggleTileList.GetItem<Toggle>(i);
            toggle.name = rarity.ToString();
            toggle.GetComponentInChildren<CustomText>().SetText(ConstVar.GetHeroRarityName(toggle.name));

            // Each toggle takes its saved value, then the default, then off. With one saved entry
            // and two defaults, toggle 1 uses the default.
            if (i < rarityToggleList.Count)
            {
                toggle.isOn = rarityToggleList[i];
            }
            else if (i < defaultRariryToggleList.Count)
            {
                toggle.isOn = defaultRariryToggleList[i];
            }
            else
            {
                toggle.isOn = false;
            }
        }
        RarityToggleTileList.UpdateLayout();

        SlotTypeToggleTileList.Clear();
        SlotTypeToggleTileList.Init();
        var equipSlotTypeList = Util.GetEnumList<MyEnum.EquipmentSlot>();

        for (var i = 0; i < equipSlotTypeList.Count; ++i)
        {
            var equipSlot = equipSlotTypeList[i];

            // Earring, necklace and ring are skipped while "EquipmentSlot_345" is locked. Because
            // i still advances, each shown tile keeps its enum position as its index.
            if ((equipSlot == MyEnum.EquipmentSlot.Earring ||
                 equipSlot == MyEnum.EquipmentSlot.Necklace ||
                 equipSlot == MyEnum.EquipmentSlot.Ring) &&
                 !MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("EquipmentSlot_345", false))
            {
                continue;
            }

            var toggle = SlotTypeToggleTileList.GetItem<Toggle>(i);
            toggle.name = equipSlot.ToString();
            // The label is a text key built from the enum name, for example
            // "{EquipmentSlot_Ring}".
            toggle.GetComponentInChildren<CustomText>().SetText("{EquipmentSlot_" + toggle.name + "}");
            if (i < slotToggleList.Count)
            {
                toggle.isOn = slotToggleList[i];
            }
            else if (i < defaultSlotToggleList.Count)
            {
                toggle.isOn = defaultSlotToggleList[i];
            }
            else
            {
                toggle.isOn = false;
            }
        }
        SlotTypeToggleTileList.UpdateLayout();

        EvolveGradeTileList.Clear();
        EvolveGradeTileList.Init();

        // Six grade toggles are named from "6" down to "1", so index 0 is grade 6.
        for (var i = 0; i < 6; i++)
        {
            var toggle = EvolveGradeTileList.GetItem<Toggle>(i);
            toggle.name = (6 - i).ToString();
            toggle.GetComponentInChildren<CustomText>().SetText("{NumberForEvolveGrade}", new object[] { toggle.name });

            if (i < evolveGradeToggleList.Count)
            {
                toggle.isOn = evolveGradeToggleList[i];
            }
            else if (i < defaultEvolveGradeToggles.Count)
            {
                toggle.isOn = defaultEvolveGradeToggles[i];
            }
            else
            {
                toggle.isOn = false;
            }
        }
        EvolveGradeTileList.UpdateLayout();

        // The order here, rarity then slot then grade, is the order UpdateUI uses to write the
        // saved strings.
        _toggles = RarityToggleTileList.GetComponentsInChildren<Toggle>().ToList();
        _toggles.AddRange(SlotTypeToggleTileList.GetComponentsInChildren<Toggle>().ToList());
        _toggles.AddRange(EvolveGradeTileList.GetComponentsInChildren<Toggle>().ToList());

        for (var i = 0; i < _toggles.Count(); i++)
        {
            var toggle = _toggles[i];

            // TakeUntilDisable ends these subscriptions on disable, so re-enabling does not stack
            // duplicate handlers.
            toggle.onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe((_)=> {
                UpdateUI();
            }).AddTo(this);
        }

        // Confirm按鈕點擊後，觸發該事件
        ConfirmButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {

            // _selectedEquipmentIds was already set by the UpdateUI call at the end of OnEnable.
            if (_onConfirm != null)
            {
                _onConfirm(_selectedEquipmentIds);
            }

            ClosePopup();

        }).AddTo(this);

        // Cancel按鈕點擊後，觸發該事件
        CancelButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {

            ClosePopup();

        }).AddTo(this);

        // This first pass fills the selection and count before any toggle changes.
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_parentType == ParentType.None)
            return;

        // The checked lists are rebuilt from scratch on every change, so toggles that are now off
        // drop out.
        _checkedRarities.Clear();
        _checkedSlotTypes.Clear();
        _checkedEvolveGrades.Clear();

        var rarityToggleList = new List<string>();
        var slotToggleList = new List<string>();
        var evolveGradeToggles = new List<string>();

        foreach (var toggle in _toggles)
        {
            // Group membership is decided by the toggle's direct parent transform.
            if (toggle.transform.parent == RarityToggleTileList.transform)
            {
                if (toggle.isOn)
                {
                    _checkedRarities.Add(toggle.name);
                }

                rarityToggleList.Add(toggle.isOn.ToString());
            }

            if (toggle.transform.parent == SlotTypeToggleTileList.transform)
            {
                if (toggle.isOn)
                {
                    _checkedSlotTypes.Add(toggle.name);
                }

                slotToggleList.Add(toggle.isOn.ToString());
            }

            if (toggle.transform.parent == EvolveGradeTileList.transform)
            {
                if (toggle.isOn)
                {
                    _checkedEvolveGrades.Add(toggle.name);
                }

                evolveGradeToggles.Add(toggle.isOn.ToString());
            }            
        }

        // The filter matches toggle names against the equipment's values. Rarity and evolve grade
        // are compared as strings. The slot int is mapped to the enum name first. For example, a
        // Rare ring at grade 6 is kept only if the Rare, Ring and "6" toggles are all on.
        var hashSet = _equipments.Where(equipment =>
        {
            var isValidRarity = _checkedRarities.Contains(equipment["EquipmentStatInfo"]["Rarity"].Value);
            var isValidSlot = _checkedSlotTypes.Contains(Util.GetEquipmentSlotType(equipment["EquipmentStatInfo"]["EquipmentSlot"].AsInt).ToString());
            var isValidEvolveGrade = _checkedEvolveGrades.Contains(equipment["EquipmentStatInfo"]["EvolveGrade"].Value);
            return isValidRarity && isValidSlot && isValidEvolveGrade;
        }).Select(jEquipment => {
            return jEquipment["Id"].Value;
        }).ToList();

        // The set drops any duplicate Ids.
        _selectedEquipmentIds = new HashSet<string>(hashSet);

        DescText.SetText("{NumberOfTotal}", _selectedEquipmentIds.Count());

        // States are saved on every change, so the next OnEnable restores them under the same
        // keys.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keyRarity, string.Join("`", rarityToggleList.ToArray()));
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keySlotType, string.Join("`", slotToggleList.ToArray()));
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(_keyEvolveGrade, string.Join("`", evolveGradeToggles.ToArray()));
    }

    /// <summary>
    /// None is the default before ApplyData sets a parent type, and it disables building and
    /// filtering.
    /// </summary>
    public enum ParentType
    {
        None,
        AllEquipmentList,
        SubInventory,
    }

    public TileList RarityToggleTileList;
    public TileList SlotTypeToggleTileList;
    public TileList EvolveGradeTileList;
    public CustomText DescText;
    public ExtendButton CancelButton;
    public ExtendButton ConfirmButton;

    private List<Toggle> _toggles;
    /// <summary>
    /// This stays null until UpdateUI first runs.
    /// </summary>
    private HashSet<string> _selectedEquipmentIds;
    /// <summary>
    /// These lists hold the names of the toggles that are on, which UpdateUI matches against the
    /// equipment data.
    /// </summary>
    private List<string> _checkedRarities = new List<string>();
    private List<string> _checkedSlotTypes = new List<string>();
    private List<string> _checkedEvolveGrades = new List<string>();

    private Action<HashSet<string>> _onConfirm;
    private ParentType _parentType;
    private string _keyRarity;
    private string _keySlotType;
    private string _keyEvolveGrade;
    private List<JSONNode> _equipments;
}
