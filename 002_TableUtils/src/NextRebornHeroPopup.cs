/*
 * Refills the popup's tile list with one NextRebornHeroBar per key of the HeroRebornInfo JSON
 * object each time the popup is enabled.
 */
using SimpleJSON;
using TableUtils;
using UnityEngine;
using UnityEngine.UI;

public class NextRebornHeroPopup : PopupBase
{
    public GameObject PrefabContainer;
    public TileList TileList;

    protected override void Awake()
    {
        PrefabContainer.SetActive(false);
    }
    protected override void ApplyData()
    {
        base.ApplyData();
    }
    void OnEnable()
    {
        // Nothing is built while _isApplyDataComplete is false.
        if (_isApplyDataComplete == false)
            return;
        // Clearing first keeps bars from the previous enable from staying in the list.
        TileList.Clear();

        JSONNode jHeroRebornInfo = JSONManager.GetSJObject("HeroRebornInfo", true);
        int i = 0;
        string rebornHeroGroupIndex;
        foreach (string rebornHeroGroupIndex_ in jHeroRebornInfo.Keys)
        {
            rebornHeroGroupIndex = rebornHeroGroupIndex_;
            JSONNode jHeroRebornGroup = jHeroRebornInfo[rebornHeroGroupIndex];
            // The counter i gives each key its own slot, in the order the keys are enumerated.
            NextRebornHeroBar nextRebornHeroBar = TileList.GetItem<NextRebornHeroBar>(i, true);
            nextRebornHeroBar.Init(jHeroRebornGroup);
            i++;
        }
        // Layout is updated once, after every bar has been initialized.
        TileList.UpdateLayout();
    }
}
