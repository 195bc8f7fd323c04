/*
 * Creates one collection item for each record of the EquipmentSealInfo table during Awake, then
 * fills the filter tab list with an "All" tab followed by one tab per seal colour. Refresh shows
 * the items whose colour matches the chosen tab's value and hides the rest. It then stops any
 * scrolling and moves the container back to its origin. OnClickFilterTabList sends a tab click
 * into Refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;

public class EquipmentSealCollectionPanel : MonoBehaviourSingleton<EquipmentSealCollectionPanel>
{
    public TabList FilterTabList;
    public Transform ItemContainer;
    
    private List<EquipmentSealCollectionItem> _items = new List<EquipmentSealCollectionItem>();
    private CustomLayoutManager _customLayoutManager;
    
    /// <summary>
    /// The initializer sizes the array to the colour count plus one, so slot 0 holds the All icon
    /// and slot k+1 holds the icon for the k-th colour. With three colours there are four slots.
    /// </summary>
    public Sprite[] TabIcon = new Sprite[Enum.GetNames(typeof(MyEnum.EquipmentSealColor)).Length + 1];
    protected override void Awake()
    {
        base.Awake();        
        _customLayoutManager = GetComponent<CustomLayoutManager>();

        List<JSONNode> equipmentSealInfoList = JSONManager.GetSJObject("EquipmentSealInfo", true).Childs.ToList();

        foreach (var equipmentSealInfo in equipmentSealInfoList)
        {
            EquipmentSealCollectionItem newItem = _customLayoutManager.Get<EquipmentSealCollectionItem>(false);
            newItem.transform.localScale = Vector3.one;
            newItem.Init(equipmentSealInfo, null);
            _items.Add(newItem);
        }

        // i walks TabIcon in the same order the tabs are added, so each tab is paired with its own
        // icon.
        int i = 0;

        FilterTabList.AddTabButtonData(new TabList.TabButtonData("{RoleFilter_All}", "All", TabIcon[i++], string.Empty, true, 0));

        foreach (MyEnum.EquipmentSealColor color in Enum.GetValues(typeof(MyEnum.EquipmentSealColor)))
        {
            // The event value is the enum name, which Refresh later turns back into a colour with
            // Enum.Parse.
            FilterTabList.AddTabButtonData(new TabList.TabButtonData("{EquipmentSealColor_" + color.ToString() + "}", color.ToString(), TabIcon[i++], string.Empty, true, 0));
        }
        FilterTabList.Init();
    }

    private void Start()
    {
    }

    private void OnEnable()
    {        
    }

    public void Refresh(string eventValue, bool updateFilterTabList)
    {
        if (updateFilterTabList)
        {
            // Tab 0 is the All tab added first in Awake.
            FilterTabList.SelectTabButtonWithoutClickEvent(0);
        }

        List<EquipmentSealCollectionItem> matchedItems;

        // "All" is the first tab's event value. Any other value is parsed as a colour name and
        // throws if it names none.
        if (eventValue == "All")
        {
            matchedItems = _items.ToList();
        }
        else
        {
            MyEnum.EquipmentSealColor color = (MyEnum.EquipmentSealColor)Enum.Parse(typeof(MyEnum.EquipmentSealColor), eventValue);
            matchedItems = _items.Where(item => item.EquipmentSealColor == color).ToList();
        }

        // Except gives every item left out of the match, so each item is either shown or hidden.
        List<EquipmentSealCollectionItem> notMatchedItems = _items.Except(matchedItems).ToList();

        matchedItems.ForEach(item => item.Show());
        notMatchedItems.ForEach(item => item.Hide());        

        GetComponentInChildren<UnityEngine.UI.ScrollRect>().velocity = new Vector2(0, 0);
        ItemContainer.localPosition = Vector3.zero;
    }

    void OnClickFilterTabList(string eventValue)
    {
        Refresh(eventValue, false);
    }
}
