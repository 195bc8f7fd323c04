/*
 * Fills one schedule row with a phase name and its local start and end times, and marks the row
 * whose phase is currently active.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildWarScheduleListItem : CustomLayoutItem
{
    public CustomText PhaseText;
    public CustomText ScheduleText;
    public GameObject CurrentState;

    public void SetData(GuildWarState guildWarSchedule)
    {
        PhaseText.text = Util.FormatTranslationString(ConstVar.GuildWarStateTypeNames_ByGuildWarStateType[guildWarSchedule.GuildWarStateType]);
        var startAt = new CMDateTime(guildWarSchedule.StartAt, CMDateTime.Type.Server);
        var endAt = new CMDateTime(guildWarSchedule.EndAt, CMDateTime.Type.Server);
        // Both times are treated as server time and converted to local time, then formatted as day
        // of week plus HH:MM.
        ScheduleText.text = startAt.ToLocalTime().ToString_DayOfWeekHHMM() + " ~ " + endAt.ToLocalTime().ToString_DayOfWeekHHMM();
        CurrentState.SetActive(guildWarSchedule.Equals(GuildWarManager.Instance.GuildWarState.Value));
    }
}
