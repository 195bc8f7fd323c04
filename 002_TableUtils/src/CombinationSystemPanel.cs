/*
 * Lets the player browse combination recipes by tab and pick one to craft. Awake groups every row
 * of the combination table by its TabType. OnEnable builds one tab for each enum value that has
 * rows, and skips the Event tab when no combination time events exist. It also subscribes to the
 * select button and to the inventory and usage streams until the panel is disabled. OnClickTab
 * refills the list with that tab's rows and clears the selection. OnClickItem marks an item, shows
 * its usage limit and enables or disables the select button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;


public class CombinationSystemPanel : MonoBehaviourSingleton<CombinationSystemPanel>
{
    public GameObject ItemPrefab;
    public PropertyIconAndName _SelectedPropertyIconAndName;
    public ExtendButton SelectItemButton;
    public TabList TabList_;
    public DisplayedLayout DisplayedLayout_;
    public CustomText CombinationUsageLimitText;
    
    private CombinationSystemItem SelectedCombinationSystemItem_;

    /// <summary>
    /// The array is sized by the number of enum names and indexed by (int)type below, so each tab
    /// type's integer value must be below that count.
    /// </summary>
    public Sprite[] TabIcon = new Sprite[System.Enum.GetNames(typeof(MyEnum.CombinationSystemTabType)).Length];
    protected override void Awake()
    {
        base.Awake();

        foreach (var item in TableUtils.Tables.CombinationSystemInfo.GetTable().AsObject.GetAsDictionary())
        {
            JSONNode node = item.Value;
            // A TabType string that names no enum member makes Enum.Parse throw, which ends Awake
            // at that row.
            var tabType = (MyEnum.CombinationSystemTabType)System.Enum.Parse(typeof(MyEnum.CombinationSystemTabType), node["TabType"].Value);
            _groupByResultType.Add(tabType, node);
        }
    }

    /// <summary>
    /// Holds the rows of each tab type. It is filled once in Awake and read by OnEnable and
    /// OnClickTab.
    /// </summary>
    MultiDictionary<MyEnum.CombinationSystemTabType, JSONNode> _groupByResultType = new MultiDictionary<MyEnum.CombinationSystemTabType, JSONNode>();

    void OnEnable()
    {
        TabList_.ClearTabButtonData();
        foreach (MyEnum.CombinationSystemTabType type in System.Enum.GetValues(typeof(MyEnum.CombinationSystemTabType)))
        {
            // Tab types with no table rows get no tab button.
            if (_groupByResultType.ContainsKey(type) == false)
                continue;

            // The Event tab is added only while at least one CombinationSystemEvent time event is
            // present.
            if (type == MyEnum.CombinationSystemTabType.Event)
            {
                var events = MyAccountInfo.Instance.GetTimeEventsBy(MyEnum.TimeEventWhat.CombinationSystemEvent);
                if(events.Count == 0)
                    continue;
            }

            string strName = type.ToString();
            // The doubled braces come out as literal braces, so Piece gives the key
            // "{CombinationSystem_Piece}".
            string langKey = string.Format("{{CombinationSystem_{0}}}", strName);
            // The enum name is the tab's event value, which OnClickTab parses back and
            // GetIndexByEventValue searches for.
            TabList_.AddTabButtonData(new TabList.TabButtonData(langKey, strName, TabIcon[(int)type], "CombinationPieceTab_" + strName, true, (int)type));
        }
        TabList_._initClickIndex = 0;
        TabList_.Init();

        MonoBehaviourSingleton<CombinationSystemMaterialPanel>.Instance.SetActive(false);

        // TakeUntilDisable ends each subscription when the panel is disabled, so enabling it again
        // does not stack duplicate handlers.
        SelectItemButton.OnClickAsObservable().TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // An empty product index on the selected icon means no recipe is picked yet, so a
                // prompt is shown instead of opening the material panel.
                if (string.IsNullOrEmpty(_SelectedPropertyIconAndName.GetPropertyIcon()._productIndex))
                {
                    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("CombinationSystem_PleaseSelect");
                    return;
                }

                // The selected row is handed to the material panel as its data.
                MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.CombinationSystemMaterial, null, SelectedCombinationSystemItem_.CombinationSystemTableInfo);
            }).AddTo(this);

        MyAccountInfo.Instance.InventoryPieces.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                PrivateRefreshTabAlarm();
            }).AddTo(this);


        MyAccountInfo.Instance.InventoryShards.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                PrivateRefreshTabAlarm();
            }).AddTo(this);

        // A change in usage counts runs OnClickItem again on the current selection, so the limit
        // text and button state stay current.
        MyAccountInfo.Instance.CombinationUsages.TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                OnClickItem(SelectedCombinationSystemItem_);
                PrivateRefreshTabAlarm();
            }).AddTo(this);
    }
    
    void PrivateRefreshTabAlarm()
    {
        System.Action<MyEnum.CombinationSystemTabType> RefreshTabAlarm = (type) => {
            // Returns -1 when the tab was never added, for example the hidden Event tab, and the
            // alarm is then left alone.
            int index = TabList_.GetIndexByEventValue(type.ToString());
            if (index == -1)
                return;

            var tabButton = TabList_.GetTabButton(index);
            tabButton.SetAlarm(Util.IsCombinationSystemReady(type));
        };

        // Only the Piece and Event tabs have alarms refreshed here.
        RefreshTabAlarm.Invoke(MyEnum.CombinationSystemTabType.Piece);
        RefreshTabAlarm.Invoke(MyEnum.CombinationSystemTabType.Event);
    }

    public void OnClickTab(string eventValue)
    {
        MyEnum.CombinationSystemTabType type = (MyEnum.CombinationSystemTabType)System.Enum.Parse(typeof(MyEnum.CombinationSystemTabType), eventValue);
        
        List<JSONNode> list = _groupByResultType[type];
        // Items from the previous tab are released before the new rows are taken from the layout.
        DisplayedLayout_.ReleaseAll();

        list.ForEach(info =>
        {
            CombinationSystemItem item = DisplayedLayout_.Get<CombinationSystemItem>();
            item.Init(info);
        });

        // The layout is rebuilt at once, before UpdateDisplayedItems runs over the new set of
        // items.
        DisplayedLayout_.ForceRebuildLayoutImmediate();
        DisplayedLayout_.UpdateDisplayedItems();


        if (_SelectedPropertyIconAndName != null)
            _SelectedPropertyIconAndName.SetEmpty();

        // The old selection may belong to an item that was just released, so it is unmarked and
        // forgotten.
        if (SelectedCombinationSystemItem_ != null)
        {
            SelectedCombinationSystemItem_.Selected.SetActive(false);
            SelectedCombinationSystemItem_ = null;
        }

        PrivateRefreshTabAlarm();
    }

    public void OnClickItem(CombinationSystemItem item)
    {
        // The previous marker is hidden before the null check. A null argument therefore only
        // clears the marker, and the field keeps its old reference.
        if (SelectedCombinationSystemItem_ != null)
        {
            SelectedCombinationSystemItem_.Selected.SetActive(false);
        }

        if (item == null)
            return;

        SelectedCombinationSystemItem_ = item;
        SelectedCombinationSystemItem_.Selected.SetActive(true);
        _SelectedPropertyIconAndName.InitByRewardJSON(item.CombinationSystemTableInfo["ResultProperty"]);
        
        // A lifetime limit takes priority over a monthly one, and a value of 0 means no limit of
        // that kind.
        int globalLimit = item.CombinationSystemTableInfo["CombinationLimit"].AsInt;
        int monthlyLimit = item.CombinationSystemTableInfo["MonthlyCombinationLimit"].AsInt;
        string combinationSystemIndex = item.CombinationSystemTableInfo["Index"].Value;

        int globalUsageCount = 0;
        int monthlyUsageCount = 0;

        if (MyAccountInfo.Instance.CombinationUsagesByCombinationSystemIndex.ContainsKey(combinationSystemIndex))
        {
            globalUsageCount = MyAccountInfo.Instance.CombinationUsagesByCombinationSystemIndex[combinationSystemIndex]["CombinationCount"].AsInt;
            monthlyUsageCount = MyAccountInfo.Instance.CombinationUsagesByCombinationSystemIndex[combinationSystemIndex]["MonthlyCombinationCount"].AsInt;
        }

        if (globalLimit > 0)
        {
            CombinationUsageLimitText.SetText("{CombinationSystem_CombinationLimit}", globalUsageCount, globalLimit);
            // With 3 uses of a limit of 5, the button stays enabled. At 5 of 5 it is disabled.
            SelectItemButton.interactable = (globalUsageCount == 0 || globalUsageCount < globalLimit);
        }
        else if (monthlyLimit > 0)
        {
            CombinationUsageLimitText.SetText("{CombinationSystem_CombinationMonthlyLimit}", monthlyUsageCount, monthlyLimit);
            SelectItemButton.interactable = (monthlyUsageCount == 0 || monthlyUsageCount < monthlyLimit);
        }
        else
        {
            // With neither limit set, the text is blanked and selection is always allowed.
            CombinationUsageLimitText.SetText(string.Empty);
            SelectItemButton.interactable = true;
        }
    }


    public void ForceScroll(float verticalNormalizedPosition)
    {
        // Unity treats 1 as the top of the scroll area, so the input is inverted: 0 scrolls to the
        // top and 1 to the bottom.
        DisplayedLayout_.ScrollRect.verticalNormalizedPosition = 1 - verticalNormalizedPosition;
    }
}
