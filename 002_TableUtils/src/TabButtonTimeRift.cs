/*
 * A time-rift tab button that can be locked or unlocked. While locked it shows a countdown to the
 * next open day's reset and refuses selection with a message. InitOnce must run first, because it
 * sets the index that TrySelect uses for its table lookups. SetLock stores the next open day, and
 * UpdateLeftTime reads it each time it refreshes the countdown.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System;


public class TabButtonTimeRift : TabButton
{
    string _timeRiftIndex;
    public string TimeRiftIndex { get { return _timeRiftIndex; } set { _timeRiftIndex = value; } }

    void OnEnable()
    {
    }

    public GameObject LockContainer;
    public CustomText LeftTime;
    public Image SelectedImage;

    /// <summary>
    /// Stores the index used by TrySelect and sets the guide tag to the index plus "TimeRiftTab".
    /// </summary>
    public void InitOnce(string index)
    {
        _timeRiftIndex = index;
        
        this.GetComponent<ExtendButton>().SetGuideTag(index + "TimeRiftTab");
    }

    DayOfWeek _nextDayOfWeek;

    /// <summary>
    /// Compares the old lock visibility before SetActive, so the result is true only on a real lock
    /// or unlock transition. The countdown is refreshed on every call.
    /// </summary>
    public bool SetLock(bool isLock, DayOfWeek nextDayOfWeek)
    {
        bool isChangedState = false;
        if( LockContainer.activeSelf != isLock )
            isChangedState = true;

        _nextDayOfWeek = nextDayOfWeek;
        LockContainer.SetActive(isLock);
        UpdateLeftTime();

        return isChangedState;
    }

    public void UpdateLeftTime()
    {
        // The text is only written while locked, so an unlocked tab keeps whatever text it last
        // had.
        if (LockContainer.activeSelf)
        {
            LeftTime.SetText("{TimeRift_LeftTime}", CMDateTime.GetLeftTimeString_ToDayOfWeekDailyResetTime_ByAttendanceDay(this._nextDayOfWeek));
        }
    }

    public bool IsSelectable()
    {
        if (LockContainer.activeSelf)
            return false;

        return true;
    }

    public override bool TrySelect()
    {
        // When locked, builds the open day names joined by ", ", then the local reset time, then
        // the UTC offset, shows them in a "TimeRiftLocked" message and returns false so the tab is
        // not selected.
        if( IsSelectable() == false )
        {
            string strText = string.Empty;
            var jsonNode = TableUtils.Tables.TimeRiftInfo.Get(_timeRiftIndex);
            var dates = TableUtils.Tables.TimeRiftInfo.GetOpenDays(_timeRiftIndex);
            for ( int i = 0; i < dates.Count; ++i )
            {
                if (i != 0)
                    strText += ", ";

                DayOfWeek date;

                // When the server-client difference is positive, each open day is shown as the day
                // of week before it; otherwise it is shown as stored.
                if (CMDateTime.GetTimeDifferenceBetweenServerAndClientSeconds() <= 0)
                {
                    date = dates[i];
                }
                else
                {
                    date = CMDateTime.GetPreviousDayOfWeek(dates[i]);
                }
                



                strText += CustomText.translateTextWithoutBracket(date.ToString());
            }

            CMDateTime resetTime = CMDateTime.NextDailyResetTime;

            // A reset at local 05:00 uses the hour-only text with 5; a reset at 05:30 uses the
            // hour-minute text with 5 and 30.
            if (resetTime.ToLocalTime().Minute == 0)
            {
                strText += " " + CustomText.translateTextWithParams("{OClock_Hour}", resetTime.ToLocalTime().Hour);
            }
            else
            {
                strText += " " + CustomText.translateTextWithParams("{OClock_HourMinute}", resetTime.ToLocalTime().Hour, resetTime.ToLocalTime().Minute);
            }
            strText += string.Format(" (UTC{0})", CMDateTime.GetLocalTimeZoneOffsetString());
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("TimeRiftLocked", strText);

            return false;
        }

        return true;
    }
}
