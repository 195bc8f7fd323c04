using System;

public class TimeManager : MonoBehaviourSingleton<TimeManager>
{
    protected override bool DontDestroy { get { return true; } }

    private static double ServerClientGapSeconds
    {
        get { return CMDateTime.GetTimeDifferenceBetweenServerAndClientSeconds(); }
    }

    public static DateTime GetServerNow()
    {
        return DateTime.Now.AddSeconds(ServerClientGapSeconds);
    }

    public static DateTime ConvertToServerTimeFromUtc(string utcTimeString)
    {
        return CMDateTime.ParseFromUTC(utcTimeString).ToServerTime();
    }

    public static DateTime ConvertToLocalTimeFromServerTime(DateTime serverTime)
    {
        return serverTime.AddSeconds(-ServerClientGapSeconds);
    }

    public static TimeSpan GetLeftServerTimeTo(DateTime serverTime)
    {
        return serverTime - GetServerNow();
    }

    public static TimeSpan GetLeftServerTimeTo(string utcTimeString)
    {
        return GetLeftServerTimeTo(ConvertToServerTimeFromUtc(utcTimeString));
    }

    public static TimeSpan GetLeftServerTimeFromLocalTimeTo(DateTime localTime)
    {
        return localTime - DateTime.Now;
    }

    public static TimeSpan GetWeeklyRefreshTime()
    {
        return CMDateTime.NextWeeklyResetTime.GetLeftTimeSpan();
    }

    public static DateTime ParseToThisWeekServerTimeFromDayHHMM(string dayHHMM)
    {
        var tokens = dayHHMM.Split(' ');
        var dayOfWeek = (DayOfWeek)Array.FindIndex(Enum.GetNames(typeof(DayOfWeek)), name => name.StartsWith(tokens[0], StringComparison.OrdinalIgnoreCase));
        var serverToday = GetServerNow().Date;
        return serverToday.AddDays(dayOfWeek - serverToday.DayOfWeek).Add(TimeSpan.Parse(tokens[1]));
    }

    public static string GetLocalTimeZoneOffsetString()
    {
        return CMDateTime.GetLocalTimeZoneOffsetString();
    }

    // "1d 02:03:04", 하루 미만이거나 hideDay면 "26:03:04"
    public static string GetLeftTimeInFormat(TimeSpan leftTime, bool hideDay = false)
    {
        if (leftTime < TimeSpan.Zero)
            leftTime = TimeSpan.Zero;
        if (hideDay || leftTime.Days == 0)
            return string.Format("{0:00}:{1:00}:{2:00}", (int)leftTime.TotalHours, leftTime.Minutes, leftTime.Seconds);
        return string.Format("{0}d {1:00}:{2:00}:{3:00}", leftTime.Days, leftTime.Hours, leftTime.Minutes, leftTime.Seconds);
    }

    public static string GetLeftTimeInFormatToDayHHMM(DateTime serverTime)
    {
        var leftTime = GetLeftServerTimeTo(serverTime);
        if (leftTime < TimeSpan.Zero)
            leftTime = TimeSpan.Zero;
        if (leftTime.Days == 0)
            return string.Format("{0:00}:{1:00}", leftTime.Hours, leftTime.Minutes);
        return string.Format("{0}d {1:00}:{2:00}", leftTime.Days, leftTime.Hours, leftTime.Minutes);
    }

    public static string GetLeftTimeInFormatToDayHHMM(string utcTimeString)
    {
        return GetLeftTimeInFormatToDayHHMM(ConvertToServerTimeFromUtc(utcTimeString));
    }

    public static string GetLeftTimeInShortFormat2(TimeSpan leftTime)
    {
        return CMDateTime.GetLeftTimeString(leftTime < TimeSpan.Zero ? TimeSpan.Zero : leftTime);
    }

    public string GetDailyRefreshTimeInFormat(string dailyResetTime)
    {
        return GetLeftTimeInFormat(CMDateTime.GetLeftTimeSpan_FromHHMMSS(dailyResetTime));
    }

    public static string GetTimeGapStringFrom(DateTime serverTime)
    {
        var gap = GetServerNow() - serverTime;
        return CMDateTime.GetPastTimeString(gap < TimeSpan.Zero ? TimeSpan.Zero : gap);
    }

    public static string GetTimeGapStringFrom(string utcTimeString)
    {
        return GetTimeGapStringFrom(ConvertToServerTimeFromUtc(utcTimeString));
    }

    public static string GetConnectTimeGapStringFrom(string utcTimeString)
    {
        return string.IsNullOrEmpty(utcTimeString) ? string.Empty : GetTimeGapStringFrom(utcTimeString);
    }
}
