/*
 * Shown during the guild war break state: a fixed message, the break timer, each guild's score and
 * the break end time with a live countdown. UpdateUI runs from OnEnable only once ApplyData has
 * finished (_isApplyDataComplete). Its once-per-second refresh stops on disable and starts again
 * on the next enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GuildWarBreakTimePopup : PopupBase
{
    #region Serialize Fields

    public CustomText Message;

    public CustomText EndTimeAndLeftTime;

    public GuildWarMapTimer GuildWarMapTimer;
    public GuildWarMapScore GuildWarMapScoreA;
    public GuildWarMapScore GuildWarMapScoreB;
    #endregion

    #region UnityMethods

    void OnEnable()
    {
        if (!_isApplyDataComplete)
            return;

        UpdateUI();
    }

    #endregion

    #region Private Methods

    void UpdateUI()
    {
        Message.SetText("{GuildWarBreakTimePopup_Message}");

        GuildWarMapTimer.SetData(MyEnum.GuildWarStateType.Break);

        // Each score panel is activated and filled only when GetGuildData returns data for that
        // side's team type.
        GuildData guildDataA = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.MyGuildWarTeamType);
        if (guildDataA != null)
        {
            GuildWarMapScoreA.SetActive(true);
            GuildWarMapScoreA.SetData(GuildWarManager.Instance.MyGuildWarTeamType);
        }

        GuildData guildDataB = GuildWarManager.Instance.GetGuildData(GuildWarManager.Instance.OtherGuildWarTeamType);
        if (guildDataB != null)
        {
            GuildWarMapScoreB.SetActive(true);
            GuildWarMapScoreB.SetData(GuildWarManager.Instance.OtherGuildWarTeamType);
        }

        // StartWith(-1) makes the first UpdateLeftTime run immediately instead of one second
        // later.
        Observable.Interval(TimeSpan.FromSeconds(1d)).StartWith(-1L)
                .TakeUntilDisable(this)
                .Subscribe
                (
                    _ => UpdateLeftTime()
                )
                .AddTo(this);
    }

    void UpdateLeftTime()
    {
        DateTime stateEndTime = GuildWarManager.Instance.GetGuildWarStateEndAt(MyEnum.GuildWarStateType.Break);
        // The end time is formatted as month/day hour:minute, and the local time zone offset is
        // passed next to it below.
        string stateEndTimeString = stateEndTime.ToString("MM/dd HH:mm");

        TimeSpan leftTimeTimeSpan = TimeManager.GetLeftServerTimeFromLocalTimeTo(stateEndTime);
        // Negative remaining time is clamped to zero, so the countdown stays at zero once the
        // break has ended.
        if (leftTimeTimeSpan.TotalSeconds < 0d)
            leftTimeTimeSpan = TimeSpan.FromSeconds(0d);
        string leftTimeString = TimeManager.GetLeftTimeInFormat(leftTimeTimeSpan, false);

        EndTimeAndLeftTime.SetText("{GuildWarBreakTimePopup_EndTimeAndLeftTime}", stateEndTimeString, TimeManager.GetLocalTimeZoneOffsetString(), leftTimeString);
    }
    #endregion
}
