/*
 * Lists every guild war phase as a row each time the popup is enabled, with a description that
 * shows the local time zone offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildWarSchedulePopup : PopupBase
{
    public CustomLayoutManager GuildWarScheduleCustomLayout;
    public CustomText DescText;

    #region Life cycle

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyData()
    {
        base.ApplyData();
    }

    private void OnEnable()
    {
        UpdateUI();   
    }

    #endregion

    #region UpdateUI
    /// <summary>
    /// Does nothing until _isApplyDataComplete is set. ReleaseAll returns the old rows first, so
    /// each redraw shows exactly one row per state.
    /// </summary>
    private void UpdateUI()
    {
        if (!_isApplyDataComplete)
        {
            return;
        }

        GuildWarScheduleCustomLayout.ReleaseAll();

        foreach (var item in GuildWarManager.Instance.GuildWarStates)
        {
            var customLeyoutMember = GuildWarScheduleCustomLayout.Get<GuildWarScheduleListItem>();
            customLeyoutMember.SetData(item);
        }

        DescText.SetText("{GuildWarSchedulePopup_Desc}", CMDateTime.GetLocalTimeZoneOffsetString());
    }
    #endregion
}
