/*
 * Shows every piece of owned equipment in one of three views, picked by the sort dropdown: a flat
 * sorted list, groups by equipment set, or groups by the hero wearing it. It also runs a batch
 * manage mode for selecting many items to sell, protect, unprotect or move to a numbered
 * sub-inventory. Awake builds the dropdown and filter tabs, restores their saved choices and wires
 * every control to UpdateUI or a server request. OnEnable then subscribes to account data changes
 * and draws the first view. Selection lives in one shared id set, which list items read through
 * GetSelectType and change through SetSelectState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using MyEnum;
using SimpleJSON;

/// <summary>
/// Singleton panel that owns the three list layouts and the manage-mode selection state.
/// </summary>
public class AllEquipmentListPanel : MonoBehaviourSingleton<AllEquipmentListPanel>
{
    /// <summary>
    /// Controls that are shown only while manage mode is on; Container is hidden in Awake and
    /// toggled by UpdateManageMode.
    /// </summary>
    [Serializable]
    public struct UIForManageMode
    {
        public GameObject Container;
        public ExtendButton ShowBatchManageSelectPopupButton;
        public CustomText SelectedCountText;
        public Dropdown SubInventoryDropDown;
        public ExtendButton SubInventoryButton;
        public ExtendButton SellButton;
        public ExtendButton ProtectButton;
        public ExtendButton UnprotectButton;
    }

    public Text EquipmentCountText;
    public Text MaxEquipmentCountText;
    public Dropdown EquipmentListSortDropdown;
    public ToggleButton EquipmentListSortUpDownToggleButton;
    public TabList2 EquipmentFilterTabList;
    /// <summary>
    /// Indexed in step with ConstVar.EquipmentFilterTypes in Awake, so it needs at least as many
    /// entries as there are filter types.
    /// </summary>
    public Sprite[] EquipmentFilterSprites;
    public ExtendButton ShowSubInventoryButton;
    public UIForManageMode UIForManageMode_;

    ////////////////////////////////////////////////////////////////
    // Container: 아이템

    public CanvasGroup EquipmentListContainerCanvasGroup;
    /// <summary>
    /// Holds the flat list used by the EvolveGrade, Level and Rarity sort types.
    /// </summary>
    public DisplayedLayout EquipmentListDisplayedLayout;

    ////////////////////////////////////////////////////////////////
    // Container: 세트

    public CanvasGroup EquipmentSetListContainerCanvasGroup;
    /// <summary>
    /// Holds one AllEquipmentSetListItem per set group, each with its own inner layout of equipment
    /// items.
    /// </summary>
    public CustomLayoutManager EquipmentSetListCustomLayout;

    ////////////////////////////////////////////////////////////////
    // Container: 영웅

    public CanvasGroup EquipmentHeroListContainerCanvasGroup;
    /// <summary>
    /// Holds one AllEquipmentHeroListItem per hero that wears at least one piece of equipment.
    /// </summary>
    public DisplayedLayout EquipmentHeroListDisplayedLayout;

    ////////////////////////////////////////////////////////////////

    public ExtendButton ExpandEquipmentInventorySlotCountButton;
    /// <summary>
    /// Shown only while the player owns more equipment than their slot count and the slot count can
    /// still grow.
    /// </summary>
    public GameObject ExpandEquipmentInventorySlotCountFx;
    public ExtendButton ManageModeButton;

    ////////////////////////////////////////////////////////////////

    private EquipmentSortType _currentEquipmentSortType;
    /// <summary>
    /// Ids picked in manage mode. It is cleared on every mode switch, replaced wholesale by the
    /// batch select popup, and pruned of ids no longer owned after each UpdateUI.
    /// </summary>
    private HashSet<string> _selectedEquipmentIds = new HashSet<string>();
    /// <summary>
    /// None means normal browsing; any other value shows the manage controls and makes items
    /// selectable.
    /// </summary>
    private AllEquipmentList_ManageModeType _manageModeType;

    ////////////////////////////////////////////////////////////////

    void Awake()
    {
        // Options are added in the same order as ConstVar.EquipmentSortTypes, so a dropdown value
        // can be used directly as an index into that array in UpdateUI.
        for (int i = 0; i < ConstVar.EquipmentSortTypes.Length; i++)
        {
            EquipmentListSortDropdown.options.Add(new Dropdown.OptionData(
                Util.FormatTranslationString(ConstVar.EquipmentSortTypeNames[ConstVar.EquipmentSortTypes[i]])
            ));
        }

        for (int i = 0; i < ConstVar.EquipmentFilterTypes.Length; ++i)
        {
            var filterType = ConstVar.EquipmentFilterTypes[i];
            var active = true;
            // The earring, necklace and ring tabs stay in the tab list but are made inactive until
            // the named unlock condition is met, so tab indices keep matching
            // ConstVar.EquipmentFilterTypes.
            if (filterType == EquipmentFilterType.Earring || filterType == EquipmentFilterType.Necklace || filterType == EquipmentFilterType.Ring)
            {
                if (!MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("EquipmentSlot_345", false))
                {
                    active = false;
                }
            }

            EquipmentFilterTabList.AddTabButtonData(new TabList2.TabButtonData(ConstVar.EquipmentFilterTypeNames[ConstVar.EquipmentFilterTypes[i]], string.Empty, EquipmentFilterSprites[i], string.Empty, active));
        }

        // Saved choices are read back from account options written by UpdateUI. An out-of-range
        // index falls back to 0, for example a saved value of 7 when only 5 sort types exist.
        int SortIndex = MyAccountInfo.Instance.GetInt("option_AllEquipmentListSortDropdown", 0);
        if (
            SortIndex < 0
            || ConstVar.EquipmentSortTypes.Length <= SortIndex
        ) SortIndex = 0;

        int FilterIndex = MyAccountInfo.Instance.GetInt("option_AllEquipmentFilterTabList", 0);
        if (
            FilterIndex < 0
            || ConstVar.EquipmentFilterTypes.Length <= FilterIndex
        ) FilterIndex = 0;
        // A saved tab that is now locked, such as a jewelry tab whose unlock condition is no
        // longer met, also falls back to the first tab.
        if (!EquipmentFilterTabList.IsActive(FilterIndex)) FilterIndex = 0;

        bool IsOn = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool("option_AllEquipmentListSortUpDownToggleButton", false);

        // These assignments run before the subscriptions below are made, so restoring the saved
        // state does not trigger UpdateUI here; OnEnable draws the first view.
        _currentEquipmentSortType = ConstVar.EquipmentSortTypes[SortIndex];
        EquipmentListSortDropdown.value = -1;
        EquipmentListSortDropdown.value = SortIndex;
        EquipmentFilterTabList.Init();
        EquipmentFilterTabList.SelectTabButton(FilterIndex, false);
        EquipmentListSortUpDownToggleButton.IsOn = IsOn;

        // Changing the filter, the sort type or the sort direction rebuilds the current view and
        // resets the scroll position.
        EquipmentFilterTabList.OnChanged
            .AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                UpdateUI();
            })
            .AddTo(this);

        EquipmentListSortDropdown.onValueChanged
            .AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                UpdateUI();
            })
            .AddTo(this);

        EquipmentListSortUpDownToggleButton.OnChanged
            .AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => 
            {
                UpdateUI();
            })
            .AddTo(this);

        ExpandEquipmentInventorySlotCountButton
            .OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => 
            {
                // After a slot expansion completes, the redraw updates the max count text, the
                // expand button and its effect.
                System.Action OnComplete = () =>
                {
                    UpdateUI();
                };

                Util.ExpandEquipmentInventorySlotCount(OnComplete);
            })
            .AddTo(this);

        ShowSubInventoryButton.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => 
            {
                MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(PanelType.SubInventory, null, SubInventoryType.Equipment);
            })
            .AddTo(this);

        ////////////////////////////////////////////////////////////////

        UIForManageMode_.Container.SetActive(false);

        // The same button enters and leaves manage mode. Either switch clears the current
        // selection through UpdateManageMode.
        ManageModeButton.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                if (_manageModeType == AllEquipmentList_ManageModeType.None)
                {
                    UpdateManageMode(AllEquipmentList_ManageModeType.Manage);
                }
                else
                {
                    UpdateManageMode(AllEquipmentList_ManageModeType.None);
                }
            })
            .AddTo(this);

        UIForManageMode_.ShowBatchManageSelectPopupButton
            .OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => {

                // The popup hands back its own id set, which replaces the current selection
                // outright rather than merging with it. Every on-screen item is then re-marked and
                // the count label is updated.
                Action<HashSet<string>> OnSelectEquipmentCallback
                = selectedEquipmentIds =>
                {
                    _selectedEquipmentIds = selectedEquipmentIds;

                    RefreshItemSelectType();

                    UpdateSelectedEquipmentCount();
                };

                // The popup receives the callback, its parent type and a snapshot list of all
                // owned equipment, in that order inside the object array.
                PopupWindow.PopupCreateData create = new PopupWindow.PopupCreateData(
                    POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON, null, false, false, OneHeroRewardEffectType.None,
                    0f, 0f, null, true, true, true, true);

                MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(
                    "EquipmentBatchSelectPopup",
                    "{EquipmentBatchSelection}",
                    new object[] {
                        OnSelectEquipmentCallback, EquipmentBatchSelectPopup.ParentType.AllEquipmentList,
                        MyAccountInfo.Instance.Equipments.Value.Values.ToList(),
                    },
                    create,
                    true
                );
            })
            .AddTo(this);

        UIForManageMode_.SubInventoryButton.onClick.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => 
            {
                // The options are rebuilt each time so the counts are fresh. The value is then set
                // to the options count, past the last inventory index, so the selection points at
                // the trailing Cancel entry instead of a real inventory before the list opens.
                RefreshSubInventoryDropDown();
                UIForManageMode_.SubInventoryDropDown.value = UIForManageMode_.SubInventoryDropDown.options.Count;
                UIForManageMode_.SubInventoryDropDown.Show();
            })
            .AddTo(this);

        UIForManageMode_.SubInventoryDropDown.onValueChanged.AsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(option =>
            {
                // 장비 최대 보관수 옵션이 아닐경우 리턴
                if(option >= MyAccountInfo.Instance.EquipmentSubInventory.SubInventoryCount.Value) return;

                // Dropdown indices 0..n-1 are the inventories and index n is Cancel, so only a
                // real inventory choice gets this far.
                Debug.Log("======SubInventoryDropDown : " + option);

                // 장비 캡 넣기 서버통신
                if (_selectedEquipmentIds.Count == 0)
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoSelectedEquipments");
                    return;
                }

                // Equipped pieces and ids no longer found in the account are skipped. Protected
                // pieces are not skipped, so they can be deposited.
                var equipmentIds = new JSONArray();
                foreach (var equipmentId in _selectedEquipmentIds)
                {
                    var equipment = MyAccountInfo.Instance.GetEquipment(equipmentId);
                    if (equipment == null) continue;
                    if (MyAccountInfo.Instance.IsEquippedEquipment(equipmentId)) continue;

                    equipmentIds.Add(equipmentId);
                }

                if (equipmentIds.Count == 0)
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoEquipmentsForPutEquipmentSubInventory");
                    return;
                }

                var param = new JSONClass();
                param["EquipmentIds"] = equipmentIds;
                // Dropdown indices start at 0 while inventory numbers start at 1, matching the
                // labels built in RefreshSubInventoryDropDown; for example, option 0 deposits into
                // inventory 1.
                param["InventoryNumber"] = option + 1;
                _ = MonoBehaviourSingleton<HTTPNetworkManager>.Instance
                    .Request("/user/equipment/deposit", BestHTTP.HTTPMethods.Post, param, true)
                    .TakeUntilDestroy(this)
                    .Subscribe(
                        jData =>
                        {
                            // The list is redrawn without resetting the scroll position. A
                            // response with no changed equipment entries is taken to mean the
                            // target inventory had no room.
                            UpdateUI(false);
                            if (!jData.ContainsKey("ChangedData")
                                || !jData["ChangedData"].ContainsKey("Equipments")
                                || jData["ChangedData"]["Equipments"].Count <= 0)
                            {
                                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentSubInventoryFull");
                            }
                            else
                            {
                                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentBatchCompletePutEquipmentSubInventory");
                            }

                        },
                        e => MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e)
                    );
            })
            .AddTo(this);

        UIForManageMode_.SellButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // Only unprotected, unequipped equipment that still exists is sold. If nothing
                // qualifies, a message is shown and no confirm popup appears.
                var victimEquipmentIds = new JSONArray();
                foreach (var equipmentId in _selectedEquipmentIds)
                {
                    var equipment = MyAccountInfo.Instance.GetEquipment(equipmentId);
                    if (equipment == null) continue;
                    if (equipment["Protected"].AsBool) continue;
                    if (MyAccountInfo.Instance.IsEquippedEquipment(equipmentId)) continue;

                    victimEquipmentIds.Add(equipmentId);
                }

                if (victimEquipmentIds.Count == 0)
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoEquipmentsToSell");
                    return;
                }

                // The sell request is sent only when the player confirms the cost popup. On
                // success it shows the reward popup and leaves manage mode, which also clears the
                // selection.
                var OnCompleteYes = new Action(() => {
                    var param = new JSONClass();
                    param["VictimEquipmentIds"] = victimEquipmentIds;

                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance
                        .Request("/user/equipment/sell-all", BestHTTP.HTTPMethods.Post, param, true)
                        .TakeUntilDisable(this)
                        .Subscribe(
                            data =>
                            {
                                DialogManager.CreateCommonRewardPopup("{EquipmentSellReward}", string.Empty, data, false, GetBySomeWhereType.EquipmentSell.ToString());

                                UpdateManageMode(AllEquipmentList_ManageModeType.None);
                            },
                            e => MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e)
                        )
                        .AddTo(this);
                });

                // The total sums the table SellPrice of every piece to be sold. Any
                // Mythic-or-higher piece, or any piece with evolve grade 3 or more, switches the
                // confirm popup to its warning text.
                int totalPrice = 0;
                bool hasSpecialEquipment = false;
                foreach (string equipmentId in victimEquipmentIds)
                {
                    var equipment = MyAccountInfo.Instance.GetEquipment(equipmentId);
                    if (equipment == null) continue;
                    var equipmentStatInfo = TableUtils.Tables.EquipmentStatInfo.GetByEquipmentIndex(equipment["Index"].Value);

                    string rarityString = equipmentStatInfo["Rarity"].Value;
                    EquipmentRarityType rarity = Util.ToEnum<EquipmentRarityType>(rarityString);
                    int evolveGrade = equipmentStatInfo["EvolveGrade"].AsInt;

                    if (rarity >= EquipmentRarityType.Mythic || evolveGrade >= 3)
                    {
                        hasSpecialEquipment = true;
                    }

                    var Price = equipmentStatInfo["SellPrice"].AsInt;
                    totalPrice += Price;
                }

                if (hasSpecialEquipment == true)
                {
                    // Both branches use the same title, price and callback and differ only in the
                    // description key.
                    DialogManager.CreateCostConfirmPopup("{EquipmentBatchSell}", "{EquipmentBatchSellConfirmDesc}", totalPrice, CostType.Gold, OnCompleteYes);
                }
                else
                {
                    DialogManager.CreateCostConfirmPopup("{EquipmentBatchSell}", "{EquipmentSellConfirmMessage}", totalPrice, CostType.Gold, OnCompleteYes);
                }
            })
            .AddTo(this);

        UIForManageMode_.ProtectButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                Protect(true);
            })
            .AddTo(this);

        UIForManageMode_.UnprotectButton.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                Protect(false);
            })
            .AddTo(this);
    }

    /// <summary>
    /// Builds one option per sub-inventory, numbered from 1, with an "(stored/capacity)" suffix
    /// such as "(12/50)" when the stored count is zero or more. A trailing Cancel option goes last,
    /// at index SubInventoryCount.
    /// </summary>
    void RefreshSubInventoryDropDown()
    {
        // One slot count serves as the capacity shown for every sub-inventory.
        var slotCount = MyAccountInfo.Instance.EquipmentSubInventory.GetSlotCount();
        var subInventory = MyAccountInfo.Instance.EquipmentSubInventory;

        UIForManageMode_.SubInventoryDropDown.ClearOptions();
        for (int i = 1; i <= subInventory.SubInventoryCount.Value; i++)
        {
            var text = Util.FormatTranslationString("EquipmentSubInventoryName", i);

            var dataCount = subInventory.GetDataCount(i);
            if (dataCount >= 0)
            {
                text = text + " (" + dataCount + "/" + slotCount + ")";
            }

            UIForManageMode_.SubInventoryDropDown.options.Add(new Dropdown.OptionData(text));
        }

        UIForManageMode_.SubInventoryDropDown.options.Add(new Dropdown.OptionData("{Cancel}"));
    }

    /// <summary>
    /// Sends only the selected pieces whose Protected flag differs from the requested state. For
    /// example, protecting 5 selected pieces of which 2 are already protected sends 3 ids.
    /// </summary>
    void Protect(bool isProtect)
    {
        if (_selectedEquipmentIds.Count == 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoSelectedEquipments");
            return;
        }

        JSONArray victimEquipmentIds = new JSONArray();
        foreach (var equipmentId in _selectedEquipmentIds)
        {
            var equipment = MyAccountInfo.Instance.GetEquipment(equipmentId);
            if (equipment == null) continue;
            // Skipping pieces already in the target state keeps the request to real changes, and
            // lets an empty result show the specific "nothing to change" message.
            if (equipment["Protected"].AsBool == isProtect) continue;

            victimEquipmentIds.Add(equipmentId);
        }

        if (victimEquipmentIds.Count == 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage(
                isProtect ? "NoEquipmentsForProtection" : "NoEquipmentsForUnprotection");
            return;
        }

        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProtectAllEquipment_AsObservable(victimEquipmentIds, isProtect)
            .Subscribe(_ => 
            {
                string message = isProtect ? "EquipmentBatchCompleteProtection" : "EquipmentBatchCompleteUnprotection";

                // Leaving manage mode on success also clears the selection before the completion
                // message appears.
                UpdateManageMode(AllEquipmentList_ManageModeType.None);

                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage(message);
            });
    }

    void OnEnable()
    {
        // Reads and clears any saved return data for this scene, then hides the loading screen
        // that covered the scene change.
        var lastGameData = new LoadScene.LastGameData();
        var lastSceneData = new LoadScene.LastSceneData();
        LoadScene.GetAndClearLastSceneData(LoadScene.LAST_SCENE.AllEquipment, ref lastSceneData, ref lastGameData);
        MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();

        // Skip(1) drops the first emission, which for a reactive property is the current value
        // delivered on subscribe; the direct UpdateUI call at the end already covers that.
        // TakeUntilDisable ends these subscriptions on disable, so re-enabling the panel does not
        // stack duplicates.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateUI(false);
            })
            .AddTo(this);

        MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroDataChanged.Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateUI(false);
            })
            .AddTo(this);

        UpdateUI();
    }

    /// <summary>
    /// Rebuilds only the view picked by the sort type, shows that container and hides the other
    /// two. It then refreshes the expand controls, saves the current sort and filter choices, and
    /// prunes the selection. resetScrollPosition is false when redrawing after a data change, so
    /// the player keeps their place.
    /// </summary>
    private void UpdateUI(bool resetScrollPosition = true)
    {
        var isVisibleEquipmentList = false;
        var isVisibleEquipmentSetList = false;
        var isVisibleEquipmentHeroList = false;

        // The dropdown value indexes ConstVar.EquipmentSortTypes directly because Awake added the
        // options in that order.
        _currentEquipmentSortType = ConstVar.EquipmentSortTypes[EquipmentListSortDropdown.value];
        switch (_currentEquipmentSortType)
        {
            case EquipmentSortType.EvolveGrade:
            case EquipmentSortType.Level:
            case EquipmentSortType.Rarity:
                isVisibleEquipmentList = true;

                CreateEquipmentList(_currentEquipmentSortType, resetScrollPosition);

                break;

            case EquipmentSortType.Set:
                isVisibleEquipmentSetList = true;

                CreateEquipmentSetList(resetScrollPosition);
                break;

            case EquipmentSortType.Hero:
                isVisibleEquipmentHeroList = true;

                CreateEquipmentHeroList(resetScrollPosition);
                break;

            default:
                break;
        }

        // Hidden containers keep their items but get zero alpha and stop blocking raycasts, so
        // they cannot be seen or clicked.
        EquipmentListContainerCanvasGroup.alpha = isVisibleEquipmentList ? 1f : 0f;
        EquipmentListContainerCanvasGroup.blocksRaycasts = isVisibleEquipmentList;

        EquipmentSetListContainerCanvasGroup.alpha = isVisibleEquipmentSetList ? 1f : 0f;
        EquipmentSetListContainerCanvasGroup.blocksRaycasts = isVisibleEquipmentSetList;

        EquipmentHeroListContainerCanvasGroup.alpha = isVisibleEquipmentHeroList ? 1f : 0f;
        EquipmentHeroListContainerCanvasGroup.blocksRaycasts = isVisibleEquipmentHeroList;

        // The expand button stays usable while the current slot count is below the table maximum.
        // Its effect appears only when owned equipment exceeds the slot count and expansion is
        // still possible, for example 105 items in 100 slots with a maximum of 200.
        var maxSlotCount = TableUtils.Tables.UserConfigInfo.GetInt("MaxEquipmentInventorySlotCount");

        ExpandEquipmentInventorySlotCountButton.interactable = MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentInventorySlotCount.Value < maxSlotCount;
        ExpandEquipmentInventorySlotCountFx.gameObject.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value.Count > MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentInventorySlotCount.Value
            && MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentInventorySlotCount.Value < maxSlotCount);

        // Saving here on every redraw is what lets Awake restore the last sort, filter and
        // direction the next time the panel is created.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetInt("option_AllEquipmentListSortDropdown", EquipmentListSortDropdown.value);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetInt("option_AllEquipmentFilterTabList", EquipmentFilterTabList.SelectedButtonIndex);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool("option_AllEquipmentListSortUpDownToggleButton", EquipmentListSortUpDownToggleButton.IsOn);

        // Drops selected ids for equipment no longer owned, for example after a sale, so later
        // batch actions and the count label only see existing items.
        CheckSelectedEquipmentIds();
    }

    /// <summary>
    /// Passed to each list item as a delegate so items can ask their state whenever they refresh.
    /// Outside manage mode every item reports None; otherwise an item is Selected or Selectable by
    /// membership in the selection set.
    /// </summary>
    public AllEquipmentItem_SelectType GetSelectType(string equipmentId)
    {
        if (_manageModeType == AllEquipmentList_ManageModeType.None)
        {
            return AllEquipmentItem_SelectType.None;
        }

        if (_selectedEquipmentIds.Contains(equipmentId))
        {
            return AllEquipmentItem_SelectType.Selected;
        }
        else
        {
            return AllEquipmentItem_SelectType.Selectable;
        }
    }

    /// <summary>
    /// Sorts the filtered equipment by the key functions listed for this sort type. The first key
    /// uses OrderBy, or OrderByDescending when the toggle is off, and every later key breaks ties
    /// with the matching ThenBy. The keys are strings, so they compare with the default string
    /// comparer.
    /// </summary>
    private void CreateEquipmentList(EquipmentSortType equipmentSortType, bool resetScrollPosition)
    {
        var filteredEquipmentList = GetFilteredEquipments().AsEnumerable();

        IOrderedEnumerable<JSONNode> equipmentList = null;
        Func<IEnumerable<JSONNode>, Func<JSONNode, string>, IOrderedEnumerable<JSONNode>> orderFunction = null;
        Func<IOrderedEnumerable<JSONNode>, Func<JSONNode, string>, IOrderedEnumerable<JSONNode>> thenFunction = null;
        if (EquipmentListSortUpDownToggleButton.IsOn)
        {
            // Toggle on means ascending order and toggle off means descending; the set and hero
            // views follow the same rule.
            orderFunction = Enumerable.OrderBy;
            thenFunction = Enumerable.ThenBy;
        }
        else
        {
            orderFunction = Enumerable.OrderByDescending;
            thenFunction = Enumerable.ThenByDescending;
        }

        var sortFuncs = ConstVar.EquipmentSortFuncs[(int)equipmentSortType];
        if (sortFuncs.Length > 0)
        {
            for (var i = 0; i < sortFuncs.Length; i++)
            {
                var sortFunc = sortFuncs[i];
                if (i == 0)
                {
                    equipmentList = orderFunction(filteredEquipmentList, sortFunc);
                }
                else
                {
                    equipmentList = thenFunction(equipmentList, sortFunc);
                }
            }
        }

        var sortedEquipmentList = equipmentList.ToList();

        // All pooled items are released and fetched again, one per sorted equipment. Each item
        // gets the select-type query and the selection setter so it can mark itself and report
        // clicks.
        EquipmentListDisplayedLayout.ReleaseAll();

        for (int i = 0; i < sortedEquipmentList.Count; i++)
        {
            var equipment = sortedEquipmentList[i];
            var equipmentId = equipment["Id"].Value;

            AllEquipmentListItem item = EquipmentListDisplayedLayout.Get<AllEquipmentListItem>(true);
            item.SetData(
                equipment,
                GetSelectType,
                SetSelectState,
                true
            );
        }

        // The layout is rebuilt at once so item positions are known before UpdateDisplayedItems
        // decides which items are in view.
        EquipmentListDisplayedLayout.ForceRebuildLayoutImmediate();

        EquipmentListDisplayedLayout.UpdateDisplayedItems();

        if (resetScrollPosition)
        {
            EquipmentListDisplayedLayout.ResetScrollPosition();
        }

        // The displayed count is the filtered count, while the colour in SetEquipmentCount
        // compares the full owned count with the slot count.
        SetEquipmentCount(filteredEquipmentList.Count());
    }

    /// <summary>
    /// Tab index 0 is not a slot filter, so tab i maps to equipment slot i - 1. For example, the
    /// tab at index 3 keeps equipment whose table EquipmentSlot is 2.
    /// </summary>
    private List<JSONNode> GetFilteredEquipments()
    {
        var equipmentFilterIndex = EquipmentFilterTabList.SelectedButtonIndex;
        var selectedEquipmentSlot = equipmentFilterIndex - 1;

        var equipmentFilterType = ConstVar.EquipmentFilterTypes[equipmentFilterIndex];

        // The account equipment is a dictionary keyed by id; the list holds key-value pairs until
        // the final Select takes the equipment nodes.
        var filteredEquipment = MyAccountInfo.Instance.Equipments.Value.ToList();
        switch (equipmentFilterType)
        {
            case EquipmentFilterType.All:
                break;
            case EquipmentFilterType.Set:
                // The set tab keeps equipment whose table Rarity string appears in
                // ConstVar.EquipmentRarityTypesForSetTab.
                filteredEquipment = filteredEquipment.Where(equipment => ConstVar.EquipmentRarityTypesForSetTab.Contains(
                    TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment.Value["Index"].Value, "Rarity").Value
                )).ToList();
                break;
            default:
                filteredEquipment = filteredEquipment.Where(equipment => TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment.Value["Index"].Value, "EquipmentSlot").AsInt == selectedEquipmentSlot).ToList();
                break;
        }

        return filteredEquipment.Select(equipment => equipment.Value).ToList();
    }

    /// <summary>
    /// Ignores the filter tab. It keeps every owned piece with a non-empty SetGroupIndex, groups
    /// them by that index, and orders the groups by the rarity of each group's first piece, then by
    /// its translated set name.
    /// </summary>
    private void CreateEquipmentSetList(bool resetScrollPosition)
    {
        var tempEquipments = MyAccountInfo.Instance.Equipments.Value.ToList();
        var equipments = tempEquipments
            .Where(equipment => !string.IsNullOrEmpty(TableUtils.Tables.EquipmentInfo.Get(equipment.Value["Index"].Value, "SetGroupIndex").Value))
            .Select(equipment => equipment.Value)
            .ToList();

        var groupedEquipments = new List<List<JSONNode>>();
        groupedEquipments = equipments
            .GroupBy(equipment => TableUtils.Tables.EquipmentInfo.Get(equipment["Index"].Value, "SetGroupIndex").Value)
            .Select(group => group.ToList())
            .ToList();

        if (EquipmentListSortUpDownToggleButton.IsOn)
        {
            // Only a group's first element is used for its sort keys, so the order rests on every
            // piece in a set sharing one rarity and set name.
            groupedEquipments = groupedEquipments
                .OrderBy(equipment => (int)ConstVar.EquipmentRarityTypes_ByString[
                    TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment[0]["Index"].Value, "Rarity").Value])
                .ThenBy(equipment => CustomText.translateText(TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(equipment[0]["Index"].Value)))
                .ToList();
        }
        else
        {
            groupedEquipments = groupedEquipments
                .OrderByDescending(equipment => (int)ConstVar.EquipmentRarityTypes_ByString[
                    TableUtils.Tables.EquipmentStatInfo.GetValueByEquipmentIndex(equipment[0]["Index"].Value, "Rarity").Value])
                .ThenByDescending(equipment => CustomText.translateText(TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(equipment[0]["Index"].Value)))
                .ToList();
        }

        EquipmentSetListCustomLayout.ReleaseAll();

        groupedEquipments.ForEach(setEquipmentList =>
        {
            AllEquipmentSetListItem item = EquipmentSetListCustomLayout.Get<AllEquipmentSetListItem>(true);
            // Each set item is given its pieces and a null second argument and draws itself
            // immediately.
            item.SetData(setEquipmentList, null);
            item.UpdateUI();
        });

        if (resetScrollPosition)
        {
            EquipmentSetListCustomLayout.ResetScrollPosition();
        }

        // The count is every piece that belongs to any set, not the number of set groups.
        SetEquipmentCount(equipments.Count);
    }

    /// <summary>
    /// Lists heroes wearing at least one piece, sorted by translated hero name. The displayed count
    /// is the total of non-empty equipment slots across them; a hero with slot ids "a", "" and "b"
    /// adds 2.
    /// </summary>
    private void CreateEquipmentHeroList(bool resetScrollPosition)
    {
        var heroDatas = MyAccountInfo.Instance.GetAllHeroDatas().Values
            .Where(heroData => heroData.EquipmentIds.Any(_equipmentId_ReactiveProperty => !string.IsNullOrEmpty(_equipmentId_ReactiveProperty.Value)))
            .ToList();

        if (EquipmentListSortUpDownToggleButton.IsOn)
        {
            heroDatas = heroDatas.OrderBy(heroData => CustomText.translateText(TableUtils.Tables.HeroInfo.Get(heroData.HeroIndex)["Name"].Value)).ToList();
        }
        else
        {
            heroDatas = heroDatas.OrderByDescending(heroData => CustomText.translateText(TableUtils.Tables.HeroInfo.Get(heroData.HeroIndex)["Name"].Value)).ToList();
        }

        EquipmentHeroListDisplayedLayout.ReleaseAll();

        heroDatas.ForEach(heroData =>
        {
            AllEquipmentHeroListItem item = EquipmentHeroListDisplayedLayout.Get<AllEquipmentHeroListItem>(true);
            item.SetData(heroData);
        }
        );

        EquipmentHeroListDisplayedLayout.UpdateDisplayedItems();

        if (resetScrollPosition)
        {
            EquipmentHeroListDisplayedLayout.ResetScrollPosition();
        }

        SetEquipmentCount(heroDatas.Sum(heroData => heroData.EquipmentIds.ToList().Count(EquipmentId => !string.IsNullOrEmpty(EquipmentId.Value))));
    }

    /// <summary>
    /// Shows the given count in the negative colour when owned equipment exceeds the slot count,
    /// and in the positive colour when below it. When the two are equal, the text keeps its current
    /// colour. The max label always shows the slot count, not the filtered total.
    /// </summary>
    public void SetEquipmentCount(int count)
    {
        var countColor = UnityEngine.ColorUtility.ToHtmlStringRGB(EquipmentCountText.color);
        if (MyAccountInfo.Instance.Equipments.Value.Count > MyAccountInfo.Instance.EquipmentInventorySlotCount.Value)
        {
            countColor = ConstVar.NEGATIVE_TEXT_COLOR_HTML;
        }
        else if (MyAccountInfo.Instance.Equipments.Value.Count < MyAccountInfo.Instance.EquipmentInventorySlotCount.Value)
        {
            countColor = ConstVar.POSITIVE_TEXT_COLOR_HTML;
        }

        EquipmentCountText.text = Util.WrapColorTag(countColor, $"{count}");

        MaxEquipmentCountText.text = MyAccountInfo.Instance.EquipmentInventorySlotCount.Value.ToString();
    }

    /// <summary>
    /// Resets to normal browsing with an empty selection and refreshes the selected-count label.
    /// </summary>
    public void InitSelectMode()
    {
        _manageModeType = AllEquipmentList_ManageModeType.None;
        UpdateManageMode(_manageModeType);
        UpdateSelectedEquipmentCount();
    }

    /// <summary>
    /// Every mode change clears the selection first, then shows or hides the manage controls and
    /// swaps the button label. Items are re-marked after the mode is set because GetSelectType
    /// reads both the mode and the selection.
    /// </summary>
    void UpdateManageMode(AllEquipmentList_ManageModeType manageMode)
    {
        _manageModeType = manageMode;

        _selectedEquipmentIds.Clear();

        if (_manageModeType == AllEquipmentList_ManageModeType.None)
        {
            UIForManageMode_.Container.SetActive(false);

            ManageModeButton.LabelText.SetText("{EquipmentBatchManage}");
        }
        else
        {
            UIForManageMode_.Container.SetActive(true);

            ManageModeButton.LabelText.SetText("{EquipmentBatchManageCancel}");
        }

        RefreshItemSelectType();
        
        UpdateSelectedEquipmentCount();
    }

    /// <summary>
    /// All three layouts are walked, not just the visible one. Each builder releases only its own
    /// layout, so hidden layouts can still hold items from an earlier build.
    /// </summary>
    void RefreshItemSelectType()
    {
        // Equipment 아이템들 SelectType 새로고침

        // 아이템 / 세트 / 영웅

        // 아이템
        for (int i = 0; i < EquipmentListDisplayedLayout.ItemCount; i++)
        {
            var item = EquipmentListDisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(i);
            item.UpdateSelectType();
        }

        // 세트 (AllEquipmentSetListItem)
        for (int i = 0; i < EquipmentSetListCustomLayout.ItemCount; i++)
        {
            var item = EquipmentSetListCustomLayout.GetUsingItemByIndex<AllEquipmentSetListItem>(i);
            for (int ii = 0; ii < item.EquipmentSetListCustomLayout.ItemCount; ii++)
            {
                var childItem = item.EquipmentSetListCustomLayout.GetUsingItemByIndex<AllEquipmentListItem>(ii);
                childItem.UpdateSelectType();
            }
        }

        // 영웅 (AllEquipmentHeroListItem)
        for (int i = 0; i < EquipmentHeroListDisplayedLayout.ItemCount; i++)
        {
            var item = EquipmentHeroListDisplayedLayout.GetUsingItemByIndex<AllEquipmentHeroListItem>(i);
            for (int ii = 0; ii < item.ListItem.Count; ii++)
            {
                var childItem = item.ListItem[ii];
                childItem.UpdateSelectType();
            }
        }
    }


    /// <summary>
    /// Called back by list items when they are clicked in manage mode. Selected adds the id and any
    /// other state removes it; repeats leave the set unchanged.
    /// </summary>
    public void SetSelectState(string equipmentId, AllEquipmentItem_SelectType selectType)
    {
        if (selectType == AllEquipmentItem_SelectType.Selected)
        {
            if (!_selectedEquipmentIds.Contains(equipmentId))
            {
                _selectedEquipmentIds.Add(equipmentId);
            }
        }
        else
        {
            if (_selectedEquipmentIds.Contains(equipmentId))
            {
                _selectedEquipmentIds.Remove(equipmentId);
            }
        }

        UpdateSelectedEquipmentCount();
    }

    /// <summary>
    /// Ids to drop are gathered first and removed afterwards because a HashSet cannot be changed
    /// while it is being enumerated.
    /// </summary>
    private void CheckSelectedEquipmentIds()
    {
        var removeIds = new List<string>();

        foreach (var itemId in _selectedEquipmentIds)
        {
            if (!MyAccountInfo.Instance.Equipments.Value.ContainsKey(itemId))
            {
                removeIds.Add(itemId);
            }
        }

        foreach (var itemId in removeIds)
        {
            _selectedEquipmentIds.Remove(itemId);
        }

        UpdateSelectedEquipmentCount();
    }

    /// <summary>
    /// Refreshes the manage-mode label with the current size of the selection set.
    /// </summary>
    public void UpdateSelectedEquipmentCount()
    {
        UIForManageMode_.SelectedCountText.SetText("{SelectedEquipmentCount}", _selectedEquipmentIds.Count);
    }
        
}
