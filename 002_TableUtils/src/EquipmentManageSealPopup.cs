/*
 * Lets the player manage the seals on one equipment item: pick a seal slot, pick a seal from
 * inventory, and pay gold to put, reclamate or change it. ApplyData stores the equipment id, and
 * OnEnable wires the sort dropdown, the sort direction toggle, the inventory seal stream and the
 * cost button. It then calls three methods in order. UpdateUI builds one slot item per seal color
 * listed for the equipment. UpdateEquipmentSealList filters and sorts the inventory seals for the
 * selected slot into TileList. UpdateUI_ByChangedSelectSlotOrSeal sets the action, gold cost and
 * expected result from the selected list item. The sort choice and direction are kept in account
 * settings.
 */
using UniRx;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class EquipmentManageSealPopup : PopupBase
{
    public PrefabAttacher PrefabAttacherEquipmentIcon;
    public CustomText EquipmentName = null;
    public Transform SealSlotContainer = null;
    public EquipmentSealSlotItem_ForManageSeal EquipmentSealSlotItem_ForManageSealPrefab = null;
    public CustomText ExpectationText = null;
    public CostButton CostButton = null;
    public Dropdown SortDropDown = null;
    public ToggleButton SortUpDownToggleButton = null;
    public TileList TileList = null;
    public CustomText EquipmentSealEmptyMessage = null;
    public GameObject PrefabContainer = null;

    /// <summary>
    /// Awake adds the dropdown options in enum order and casts the dropdown index back to SortType,
    /// so member order must match option order.
    /// </summary>
    private enum SortType
    {
        EvolveGrade,
        Name,
        Type,
    }

    /// <summary>
    /// The lowercased member name is sent as the request action, and the plain name builds the cost
    /// button's label key.
    /// </summary>
    private enum ManageType
    {
        Disable,
        Put,
        Reclamate,
        Change,
    }

    /// <summary>
    /// Set from the first data item in ApplyData and used as the key into the account's Equipments.
    /// </summary>
    private string _equipmentId = string.Empty;
    private readonly SortType _defaultSortType = SortType.EvolveGrade;
    /// <summary>
    /// Keys under which the sort option and sort direction are stored in account settings.
    /// </summary>
    private readonly string keySortOption = "EquipmentManageSealPopup_SortOption";
    private readonly string keySortUpDownToggle = "EquipmentManageSealPopup_SortUpDownToggle";

    private ManageType _manageType = ManageType.Disable;
    /// <summary>
    /// Zero-based slot index. It matches "Slot" in the equipment's Seals array and indexes
    /// listSealColor.
    /// </summary>
    private int _selectedSlot = 0;
    private SortType _currentSortType;
    private bool _currentSortUpDownIsUp = false;
    private EquipmentSealListItem _selectedEquipmentSealListItem;
    /// <summary>
    /// Gold price of the current _manageType; 0 when it is Disable.
    /// </summary>
    private int _goldCost = 0;
    /// <summary>
    /// The equipment's slot type from EquipmentStatInfo; only inventory seals whose
    /// EquipmentSlotType equals it are listed.
    /// </summary>
    private int _equipmentSlot = 0;
    /// <summary>
    /// Copied from the selected list item's IsOverMaxValue; only the Reclamate action uses it, to
    /// ask for confirmation.
    /// </summary>
    private bool _needReclamateMaxValueWarningPopup = false;
    private JSONNode _jEquipmentData;
    /// <summary>
    /// One color string per seal slot, in slot order. Its Count is the upper bound that keeps
    /// _selectedSlot valid.
    /// </summary>
    private List<string> listSealColor = new List<string>();

    protected override void ApplyData()
    {
        base.ApplyData();
        _equipmentId = (string)_data[0];
    }

    protected override void Awake()
    {
        foreach (SortType sortType in (SortType[])Enum.GetValues(typeof(SortType)))
        {
            SortDropDown.options.Add(new Dropdown.OptionData(Util.FormatTranslationString("EquipmentSealSort_" + sortType.ToString())));
        }

        SortDropDown.value = -1;
        // Falls back to EvolveGrade when nothing is stored. Awake runs before OnEnable wires
        // onValueChanged, so these assignments neither save the setting nor rebuild the list.
        SortDropDown.value = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetInt(keySortOption, (int)_defaultSortType);
        SortUpDownToggleButton.IsOn = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool(keySortUpDownToggle);
        _currentSortType = (SortType)SortDropDown.value;
        _currentSortUpDownIsUp = SortUpDownToggleButton.IsOn;

        PrefabContainer.SetActive(false);
    }

    private void OnEnable()
    {
        // Each subscription ends on disable through TakeUntilDisable, so enabling the popup again
        // wires fresh handlers without doubling the old ones. Any change in inventory seals
        // rebuilds the list.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals.TakeUntilDisable(this).Subscribe(_ => UpdateEquipmentSealList()).AddTo(this);
        SortDropDown.onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe(val =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetInt(keySortOption, val);
            _currentSortType = (SortType)val;
            UpdateEquipmentSealList();
        }).AddTo(this);
        SortUpDownToggleButton.OnChanged.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool(keySortUpDownToggle, SortUpDownToggleButton.IsOn);
            _currentSortUpDownIsUp = SortUpDownToggleButton.IsOn;
            UpdateEquipmentSealList();
        }).AddTo(this);
        CostButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            // With no seal selected the button does nothing.
            if (_selectedEquipmentSealListItem == null)
            {
                return;
            }
            // act holds the server request, so the confirmation popups below can run it only after
            // the player accepts the gold cost.
            Action act = () =>
            {
                // The request carries the lowercased action (ManageType.Reclamate becomes
                // "reclamate"), the equipment id, the slot index and the chosen seal's id.
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ManageEquipmentSeal_AsObservable(_manageType.ToString().ToLower(), _equipmentId, _selectedSlot, _selectedEquipmentSealListItem.Id)
                    .TakeUntilDisable(this)
                    .Subscribe(data =>
                    {
                        // On reply it finds the slot item for the selected slot and reloads
                        // _jEquipmentData from the account store, so GetSealSlotData returns the
                        // updated seal. It then hands the slot item that seal and the reply's
                        // Jackpot flag.
                        foreach (var seal in SealSlotContainer.GetComponentsInChildren<EquipmentSealSlotItem_ForManageSeal>())
                        {
                            if (seal.Slot == _selectedSlot)
                            {
                                _jEquipmentData = MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value[_equipmentId];
                                seal.OnChanged(data["Jackpot"].AsBool, GetSealSlotData(_selectedSlot));
                                break;
                            }
                        }
                    }).AddTo(this);
            };
            // Change always asks for confirmation, and Reclamate asks only when the selected seal
            // is over its max value; other actions send at once.
            if (_manageType == ManageType.Change)
            {
                DialogManager.CreateCostConfirmPopup(
                    "{EquipmentManageSeal_ConfirmPopup_ChangeSeal_Title}",
                    "{EquipmentManageSeal_ConfirmPopup_ChangeSeal_Message}",
                    _goldCost, MyEnum.CostType.Gold, act);
            }
            else if (_manageType == ManageType.Reclamate && _needReclamateMaxValueWarningPopup)
            {
                DialogManager.CreateCostConfirmPopup(
                    "{EquipmentManageSeal_WarningPopup_MaxStatValue_Title}",
                    "{EquipmentManageSeal_WarningPopup_MaxStatValue_Message}",
                    _goldCost, MyEnum.CostType.Gold, act);
            }
            else
            {
                act();
            }
        }).AddTo(this);

        // UpdateUI must run first: it fills _jEquipmentData and listSealColor, which the list and
        // the cost logic read.
        UpdateUI();
        UpdateEquipmentSealList();
        UpdateUI_ByChangedSelectSlotOrSeal();
    }

    private void UpdateUI()
    {
        // If the id is not in the account's Equipments, the method leaves the slots and
        // listSealColor as they were.
        if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value.ContainsKey(_equipmentId)) return;

        _jEquipmentData = MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value[_equipmentId];

        // Two table steps: the equipment's Index gives its EquipmentStatIndex, and that row gives
        // the EquipmentSlot used to filter seals.
        string equipmentStatIndex = (string)TableUtils.Tables.EquipmentInfo.Get(_jEquipmentData["Index"].Value, "EquipmentStatIndex");

        _equipmentSlot = TableUtils.Tables.EquipmentStatInfo.Get(equipmentStatIndex, "EquipmentSlot").AsInt;

        string equipmentName = _jEquipmentData["Index"].Value;
        JSONArray sealColorJsonArray = TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipmentName, "SealColorSlots").AsArray;

        PrefabAttacherEquipmentIcon.Get<EquipmentIcon>().Init(_jEquipmentData, false);
        DynamicItemName.GetNameLayout("Equipment", null, EquipmentName, equipmentName);

        // Slot items are rebuilt from scratch on each call.
        SealSlotContainer.DestroyAllChildren();

        int slotChildIndex = 0;
        listSealColor.Clear();
        // One slot item is made per color entry, numbered from 0, with the Seals entry whose Slot
        // equals that number, or null when the slot is empty. Example: colors [A, B, C] and one
        // seal with Slot 1 give three items, and only the second carries seal data.
        foreach (JSONNode _ in sealColorJsonArray)
        {
            JSONNode sealSlotData = null;
            listSealColor.Add(_.Value);

            foreach(JSONNode seal in _jEquipmentData["Seals"].AsArray)
            {
                if (seal["Slot"].AsInt == slotChildIndex)
                {
                    sealSlotData = seal;
                    break;
                }
            }

            var sealSlotItem = Instantiate(EquipmentSealSlotItem_ForManageSealPrefab, SealSlotContainer);
            sealSlotItem.Init(slotChildIndex, _.Value, sealSlotData, TrySelectSlot);

            if (slotChildIndex == _selectedSlot)
            {
                sealSlotItem.SetSelected(true);
            }
            else
            {
                sealSlotItem.SetSelected(false);
            }

            slotChildIndex += 1;
        }
        // Reset here; UpdateUI_ByChangedSelectSlotOrSeal works out the real action from the
        // selected seal.
        _manageType = ManageType.Disable;
    }

    /// <summary>
    /// Linear search of the equipment's Seals by Slot; returns null for an empty slot.
    /// </summary>
    private JSONNode GetSealSlotData(int slot)
    {
        foreach(JSONNode seal in _jEquipmentData["Seals"].AsArray)
        {
            if (seal["Slot"].AsInt == slot)
            {
                return seal;
            }
        }
        return null;
    }

    /// <summary>
    /// Callback handed to each slot item. It highlights only the chosen slot, rebuilds the seal
    /// list for that slot's color and recomputes the button.
    /// </summary>
    private void TrySelectSlot(EquipmentSealSlotItem_ForManageSeal selectedItem)
    {
        _selectedSlot = selectedItem.Slot;
        foreach (var item in SealSlotContainer.GetComponentsInChildren<EquipmentSealSlotItem_ForManageSeal>())
        {
            item.SetSelected(item.Slot == _selectedSlot);
        }
        UpdateEquipmentSealList();
        UpdateUI_ByChangedSelectSlotOrSeal();
    }

    /// <summary>
    /// Callback handed to each list item. It marks only the chosen item in TileList as selected and
    /// then refreshes the cost button and expectation text.
    /// </summary>
    private void TrySelectEquipmentSeal(EquipmentSealListItem selectedItem)
    {
        _selectedEquipmentSealListItem = selectedItem;
        for (int i = 0; i < TileList.ItemCount; i++)
        {
            EquipmentSealListItem item = TileList.GetItem<EquipmentSealListItem>(i, false);
            item.SetSelected(_selectedEquipmentSealListItem == item);
        }
        UpdateUI_ByChangedSelectSlotOrSeal();
    }

    private void UpdateEquipmentSealList()
    {
        // The guard keeps the listSealColor index in range, for example before UpdateUI has filled
        // it.
        if (_selectedSlot < 0 || _selectedSlot >= listSealColor.Count)
        {
            return;
        }

        // An empty slot gives an empty type, value 0 and max 0 for the ranking below.
        JSONNode selectSealSlotData = GetSealSlotData(_selectedSlot);
        string selectedSealType = selectSealSlotData == null ? string.Empty : selectSealSlotData["Type"].Value;
        float selectedSealValue = selectSealSlotData == null ? 0f : selectSealSlotData["Value"].AsFloat;
        float selectedSealMaxValue = selectSealSlotData == null ? 0f : TableUtils.Tables.EquipmentSealTypeInfo.Get(selectedSealType, "MaxStatValue").AsFloat;
        
        string selectedSealColor = listSealColor[_selectedSlot];

        Func<JSONNode, bool> whereEquipmentSealOption = j => TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "EquipmentSlotType").AsInt == _equipmentSlot;
        // Primary rank, lowest first: 0 for the same type as the slot's seal while it is below
        // max; 1 for another type of the slot's color that no other slot uses; 5 for the same type
        // already at or above max; 6 for a type used in another slot; 10 for a different color.
        // Example: a red slot holding type X at 3 of max 5 ranks red X as 0, red Y as 1 and blue
        // seals as 10.
        Func<JSONNode, int> primaryOption = j =>
        {
            JSONNode equipmentSealInfo = TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value);
            string sealType = equipmentSealInfo["SealType"].Value;


            if (equipmentSealInfo["SealColor"].Value != selectedSealColor)
            {
                return 10;
            }

            if (selectedSealType == sealType)
            {
                return selectedSealValue < selectedSealMaxValue ? 0 : 5;
            }
            else
            {
                bool isUsingAnotherSlot = false;
                foreach(JSONNode seal in _jEquipmentData["Seals"].AsArray)
                {
                    if (seal["Slot"].AsInt != _selectedSlot && seal["Type"].Value == sealType)
                    {
                        isUsingAnotherSlot = true;
                    }
                }

                return isUsingAnotherSlot ? 6 : 1;
            }
        };
        Func<JSONNode, int> subOption = j => TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "SealColor").Value == selectedSealColor ? 0 : 1;
        Func<JSONNode, int> subOption2 = j => TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "EvolveGrade").AsInt;
        Func<JSONNode, string> subOption3 = j => CustomText.translateText(TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "Name").Value);
        // Translated stat-type name followed by the evolve grade text, so the Type sort groups by
        // stat and then by grade, compared as strings.
        Func<JSONNode, string> subOption4 = j => Util.FormatTranslationString((string)TableUtils.Tables.EquipmentSealTypeInfo.Get(TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "SealType").Value, "StatType") + "Name") + TableUtils.Tables.EquipmentSealInfo.Get(j["Index"].Value, "EvolveGrade").Value;

        List<JSONNode> sortedList;
        // All branches share the filter and the first two keys. The direction flag only reverses
        // the later keys, so the primary rank stays ascending either way.
        switch (_currentSortType)
        {
            case SortType.EvolveGrade:
                {
                    if (_currentSortUpDownIsUp)
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenBy(subOption2)
                            .ThenBy(subOption3)
                            .ToList();
                    }
                    else
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenByDescending(subOption2)
                            .ThenByDescending(subOption3)
                            .ToList();
                    }
                }
                break;
            case SortType.Name:
                {
                    if (_currentSortUpDownIsUp)
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenBy(subOption3)
                            .ToList();
                    }
                    else
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenByDescending(subOption3)
                            .ToList();
                    }
                }
                break;
            // Type and any unknown index sort by stat name and grade.
            case SortType.Type:
            default:
                {
                    if (_currentSortUpDownIsUp)
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenBy(subOption4)
                            .ToList();
                    }
                    else
                    {
                        sortedList = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryEquipmentSeals
                            .Value
                            .Childs
                            .Where(whereEquipmentSealOption)
                            .OrderBy(primaryOption)
                            .ThenBy(subOption)
                            .ThenByDescending(subOption4)
                            .ToList();
                    }
                }
                break;
        }


        TileList.Clear();
        int index = 0;
        // The previous selection is remembered by id and then cleared, so the rebuild below picks
        // it again or picks a new one.
        string reservedSelectedEquipmentSealId = _selectedEquipmentSealListItem == null ? string.Empty : _selectedEquipmentSealListItem.Id;
        _selectedEquipmentSealListItem = null;
        foreach (var jsonNode in sortedList)
        {
            EquipmentSealListItem item = TileList.GetItem<EquipmentSealListItem>(index++, true);
            item.Init(jsonNode, selectedSealColor, _selectedSlot, _jEquipmentData["Seals"].AsArray, TrySelectEquipmentSeal);
            // The first selectable item is selected at once. If the previously chosen seal comes
            // later and is still selectable, it replaces that choice when reached, so the earlier
            // selection survives a re-sort.
            if (!string.IsNullOrEmpty(reservedSelectedEquipmentSealId) && item.Id == reservedSelectedEquipmentSealId && item.Selectable)
            {
                TrySelectEquipmentSeal(item);
            }
            if (_selectedEquipmentSealListItem == null && item.Selectable)
            {
                TrySelectEquipmentSeal(item);
            }
        }

        TileList.UpdateLayout();
        // The empty message shows when no inventory seal passes the slot-type filter.
        EquipmentSealEmptyMessage.SetActive(sortedList.Count <= 0);
    }

    private void UpdateUI_ByChangedSelectSlotOrSeal()
    {
        // With no valid slot, the button is disabled with cost 0.
        if (_selectedSlot < 0 || _selectedSlot >= listSealColor.Count)
        {
            CostButton.LabelText.SetText("{EquipmenDisableSealButton}");
            CostButton.SetCost(0, MyEnum.CostType.Gold);
            CostButton.interactable = false;
            return;
        }

        // The action comes from the selected item's StatusType; any other status, or no selection,
        // leaves Disable.
        _manageType = ManageType.Disable;
        if (_selectedEquipmentSealListItem != null)
        {
            switch (_selectedEquipmentSealListItem.StatusType)
            {
                case EquipmentSealListItem.Type.Put: _manageType = ManageType.Put; break;
                case EquipmentSealListItem.Type.Reclamate: _manageType = ManageType.Reclamate; break;
                case EquipmentSealListItem.Type.Change: _manageType = ManageType.Change; break;
            }
        }

        switch (_manageType)
        {
            case ManageType.Disable: _goldCost = 0; break;
            // Each action's gold price is a HeroConfigInfo value.
            case ManageType.Put: _goldCost = TableUtils.Tables.HeroConfigInfo.GetInt("GoldCostWhenEquipmentSealEquip"); break;
            case ManageType.Reclamate: _goldCost = TableUtils.Tables.HeroConfigInfo.GetInt("GoldCostWhenEquipmentSealRefine"); break;
            case ManageType.Change: _goldCost = TableUtils.Tables.HeroConfigInfo.GetInt("GoldCostWhenEquipmentSealConvert"); break;
        }

        _needReclamateMaxValueWarningPopup = _selectedEquipmentSealListItem == null ? false : _selectedEquipmentSealListItem.IsOverMaxValue;

        // The label key is built from the action name, for example Put gives
        // "{EquipmentPutSealButton}".
        CostButton.LabelText.SetText("{Equipment" + _manageType.ToString() + "SealButton}");
        CostButton.SetCost(_goldCost, MyEnum.CostType.Gold);
        // Without a usable seal the button is turned off. Otherwise the expected seal type and
        // value are shown with a sign and colored by the max-value state.
        if (_manageType == ManageType.Disable || _selectedEquipmentSealListItem == null)
        {
            ExpectationText.SetText("{EquipmentManageSealPopup_ExpectionText_NotFound_UsableSeal}");
            CostButton.interactable = false;
        }
        else
        {
            ExpectationText.SetText(Util.GetEquipmentSealStatValueString(
                _selectedEquipmentSealListItem.ExpectationSealType,
                _selectedEquipmentSealListItem.ExpectationSealValue,
                showSealFrame: false,
                changeColorByMaxValue: true,
                isOverMaxValue: _selectedEquipmentSealListItem.IsOverMaxValue,
                showSignSymbol: true
                ));
            CostButton.interactable = true;
        }
    }
}
