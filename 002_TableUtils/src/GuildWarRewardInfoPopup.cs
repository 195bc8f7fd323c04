/*
 * Lists every guild-war grade: row i of the GuildWarGradeInfo table goes into TileList item i, and
 * the layout is updated once after all items are set.
 */
using SimpleJSON;
using UnityEngine;


public class GuildWarRewardInfoPopup : PopupBase
{
    public TileList TileList;

    // Set
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyData()
    {
        updateUI();
    }

    void updateUI()
    {
        JSONNode jGuildWarGradeInfo = JSONManager.GetSJObject("GuildWarGradeInfo");

        for(int i = 0; i < jGuildWarGradeInfo.Count; i++)
        {
            var data = jGuildWarGradeInfo[i];
            var item = TileList.GetItem<GuildWarRewardInfoListItem>(i);
            item.Init(data);
        }

        TileList.UpdateLayout();
    }
}
