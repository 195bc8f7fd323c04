/*
 * Wraps a DateTime with a Server or Local tag, so that game code can work in the server's clock
 * and time zone whatever the device's settings are. Two shared static offsets drive every
 * conversion. SetServerTimeZoneOffset sets the zone shift, and SetServerTime must run after it
 * because it folds that shift into the clock difference that ServerNow adds to the device clock.
 * Comparisons, subtraction and equality convert both sides with ToServerTime, so values with mixed
 * tags can be compared. Helpers build daily, weekly and monthly reset instants and remaining or
 * elapsed time strings, and some of them measure from the account's recorded attendance time.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


//========================================================================================================================
/**
<b>기능 : </b> 게임방식 때문에 시스템의 DateTime을 std를 이용해서 처리하기 힘들어서 만든 작은 DateTime<br/>
<b>주요 사용법 : </b>
<pre>
- CMDateTime now = CMDateTime.ServerNow;
</pre>
디테일한 작업 : <br/>
연산자 오버로딩이나, 각종 함수들을 추가. 필요에 따라 ObsoleteAttribute를 제거할 수는 있음<br/><br/>
주의사항 : <br/>
ToString() 에서 TimeZone 고려하지 않고 있음. 사용 자제해주세요.<br/>
*/
public class CMDateTime : System.IComparable
//========================================================================================================================
{
    /// <summary>
    /// The tag decides whether ToServerTime and ToLocalTime return the stored value as is or shift
    /// it by the zone offset.
    /// </summary>
    public enum Type
    {
        Server,	//!< 현재의 타입이 서버꺼라는 의미
        Local,	//!< 현재의 타입이 로컬의 시간이라는 의미
    }

    //------------------------------------------------------------------------------------------------------------------------
    public CMDateTime() {
        // Tick zero tagged Server is the same value InvalidDateTime holds, so a
        // default-constructed instance compares equal to it through ==.
        _type = Type.Server;
        _dateTime = new DateTime(0);
    }

    //------------------------------------------------------------------------------------------------------------------------
    public CMDateTime(CMDateTime source) {
        // Copies both the tag and the stored value, and operator + builds on this; source must be
        // non-null.
        _type = source._type;
        _dateTime = source._dateTime;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public CMDateTime(DateTime dt, Type type) {
        // The Kind of dt is not consulted; only the tag given here controls later conversion.
        _type = type;
        _dateTime = dt;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public DateTime ToServerTime() {
        // Local values are shifted by _timeOffsetSeconds; with the client at UTC+9 and a server
        // offset of 0 that is -32400 s, so a local 18:00 becomes a server 09:00.
        if (_type == Type.Server)
            return _dateTime;
        else
            return _dateTime.AddSeconds(_timeOffsetSeconds);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public DateTime ToLocalTime() {
        // Applies the opposite shift of ToServerTime, so the two round-trip as long as
        // SetServerTimeZoneOffset is not called in between.
        if (_type == Type.Local)
            return _dateTime;
        else
            return _dateTime.AddSeconds(-_timeOffsetSeconds);
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static double GetTimeDifferenceBetweenServerAndClientSeconds() {
        // Stays zero until SetServerTime has run.
        return _timeDifferenceBetweenServerAndClientSeconds;
    }
    //------------------------------------------------------------------------------------------------------------------------
    /**
    dayOfWeek 이전의 요일을 구하는 함수
    */
    public static DayOfWeek GetPreviousDayOfWeek(DayOfWeek dayOfWeek) {
            
        // DayOfWeek numbers Sunday as 0 and Saturday as 6, so Sunday wraps to Saturday and any
        // other day steps down one, e.g. Monday (1) gives Sunday (0).
        if (dayOfWeek == DayOfWeek.Sunday)
            return DayOfWeek.Saturday;
        else
            return dayOfWeek - 1;
    }







    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime InvalidDateTime = new CMDateTime(new DateTime(), Type.Server);
    //========================================================================================================================
    //========================================================================================================================
    #region public 함수

    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime ParseFromUTC(string utcTimeString) {
        // Tagged Local, so the parsed clock is treated as client-zone time and shifted by the zone
        // offset whenever it is compared or converted; DateTime.Parse throws FormatException on
        // text it cannot read.
        return new CMDateTime(DateTime.Parse(utcTimeString), Type.Local);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime ParseFromHHMMSS(string timeString, bool bFindNextDay = false) {

            // 오늘의 날짜...
        DateTime conditionTime = DateTime.Parse(timeString);

            // null, Local로 되어있는 CMDateTime 을 서버 시간 기준으로 변경
        var now = CMDateTime.ServerNow; // 로컬시간 to 서버 시간
        // Only hour, minute and second come from the parsed string; the date is the current server
        // date, and now is Server-tagged so each ToServerTime call returns the same value.
        var cmDate = new CMDateTime(new DateTime(now.ToServerTime().Year, now.ToServerTime().Month, now.ToServerTime().Day, conditionTime.Hour, conditionTime.Minute, conditionTime.Second), Type.Server);
        // With now at 15:00 and "05:00:00", today's 05:00 is earlier, so the result moves to
        // tomorrow 05:00; an exactly equal time stays today because the test is strict.
        if (bFindNextDay && cmDate < now)
            cmDate = cmDate.AddDays(1);
        
        // Without bFindNextDay the result can lie in the past, which TodayDailyResetTime relies
        // on.
        return cmDate;
    }


    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime ParseFromDayOfWeekAndHHMM(string dayOfWeekHHMM, bool bFindNextWeek) {
        // Fri 09:30 같은 형식을 넣으면 됨.
        // bFindNextWeek가 true 이면, 이미 Fri 09:30가 지났을 경우 다음 주 Fri 09:30를 반환해줌.
        string dayofWeekString = dayOfWeekHHMM.Substring(0, 3);
        // Fixed positions: "Fri 09:30" gives day "Fri", hour "09" and minute "30"; shorter input
        // throws from Substring, non-digits throw from int.Parse, and anything after the minutes
        // is ignored.
        int hour = int.Parse(dayOfWeekHHMM.Substring(4, 2));
        int minute = int.Parse(dayOfWeekHHMM.Substring(7, 2));

        // 이번 주 dayofWeek 날짜 구함...
        CMDateTime now = CMDateTime.ServerNow;
        // Ranges from -6 to 6 within a Sunday-first week; on a Friday, "Mon" gives -4, the Monday
        // already passed.
        double leftDay = GetDiffDaysToDayOfWeek(dayofWeekString);
        // Adds whole days to the current server moment; the time of day is replaced in the next
        // step.
        CMDateTime thisDayofWeekNowDay = now.AddDays(leftDay);

        // 지정된 HH:MM으로 맞추어 줌.
        CMDateTime cmDate = new CMDateTime(new DateTime(thisDayofWeekNowDay.ToServerTime().Year, thisDayofWeekNowDay.ToServerTime().Month, thisDayofWeekNowDay.ToServerTime().Day, hour, minute, 0), Type.Server);

            // 지난 날이면 그 다음 날짜가 됨
        if (cmDate < now && bFindNextWeek)
            cmDate = cmDate.AddDays(7);
        
        // On Friday 12:00, "Mon 05:00" first lands on this week's Monday 05:00, which is earlier
        // than now, so with bFindNextWeek the result becomes next Monday.
        return cmDate;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static double GetDiffDaysToDayOfWeek(DayOfWeek dayOfWeek) {
        DayOfWeek now = CMDateTime.ServerNow.ToServerTime().DayOfWeek;
        // C# % keeps the sign of the left operand, so the result lies in -6..6 rather than 0..6;
        // from Saturday (6) to Sunday (0) it is -6.
        return ((int)dayOfWeek - (int)now) % 7;
    }
    //------------------------------------------------------------------------------------------------------------------------
    static readonly List<string> _abbreviatedDayNames = new List<string>() { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

    /// <summary>
    /// The list is Sunday-first to match DayOfWeek numbering and the lookup is case-sensitive; an
    /// unmatched name gives -1, which is cast to DayOfWeek as is.
    /// </summary>
    public static double GetDiffDaysToDayOfWeek(string dayOfWeekString) {
        DayOfWeek dayofWeek = (DayOfWeek)_abbreviatedDayNames.IndexOf(dayOfWeekString);
        return GetDiffDaysToDayOfWeek(dayofWeek);
    }

    //------------------------------------------------------------------------------------------------------------------------
    static int _serverTimeZoneOffsetMinute = 0;
    /// <summary>
    /// Seconds to add to a Local-tagged value to get server time, set by SetServerTimeZoneOffset
    /// from the zone offsets in minutes.
    /// </summary>
    static int _timeOffsetSeconds = 0;
    /// <summary>
    /// Seconds added to the device clock to get server time; it already includes the zone shift, so
    /// ServerNow needs no further conversion.
    /// </summary>
    static double _timeDifferenceBetweenServerAndClientSeconds = 0; // 클라 - 서버

    /// <summary>
    /// Builds a new instance from the device clock on every read, so two reads can differ and
    /// callers that need one consistent now store it first.
    /// </summary>
    public static CMDateTime ServerNow {
        get {
            // The difference is computed once in SetServerTime, so changing the device clock later
            // moves this result with it.
            return new CMDateTime(DateTime.Now.AddSeconds(_timeDifferenceBetweenServerAndClientSeconds), Type.Server);
        }
    }
    //------------------------------------------------------------------------------------------------------------------------
    // 오늘 받은 일일 카운트 리셋 시간 반환
    public static CMDateTime TodayDailyResetTime {
        // Today's server-date reset instant, which may already be in the past.
        get { return ParseFromHHMMSS(ConstVar.DAILY_RESET_TIME, false); }
    }
    // 다음 일일 카운트 리셋 시간 반환
    public static CMDateTime NextDailyResetTime {
        // Today's reset instant, or tomorrow's if today's is strictly earlier than now.
        get { return ParseFromHHMMSS(ConstVar.DAILY_RESET_TIME, true); }
    }
    // 다음 주간 카운트 리셋 시간 반환
    public static CMDateTime NextWeeklyResetTime {
        // The combined string is read by fixed positions, so DAILY_RESET_TIME must begin with
        // HH:MM, and its seconds are dropped here.
        get { return ParseFromDayOfWeekAndHHMM("Mon " + ConstVar.DAILY_RESET_TIME, true); }
    }

    public static CMDateTime NextMonthlyResetTime {
        get {
            // Despite its name, now holds today's reset instant; only its hour, minute and second
            // are used below.
            var now = ParseFromHHMMSS(ConstVar.DAILY_RESET_TIME, false).ToServerTime();
            CMDateTime serverNow = CMDateTime.ServerNow;
            // AddMonths may clamp the day, e.g. Jan 31 gives Feb 28, but the day is forced to 1
            // next, so only year and month matter.
            CMDateTime addMonth = serverNow.AddMonths(1);
            // Always the first day of the following month at the reset clock, even when today is
            // the first and its reset has not yet passed.
            return new CMDateTime(new DateTime(addMonth.ToServerTime().Year, addMonth.ToServerTime().Month, 1, now.Hour, now.Minute, now.Second), Type.Server);
        }
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static void SetServerTimeZoneOffset(int serverTimeZoneOffset) {
        // Kept in minutes for GetServerTimeZoneOffsetString.
        _serverTimeZoneOffsetMinute = serverTimeZoneOffset;

        // UTC(영국 런던 GMT)를 기준으로, 분단위로 표시합니다.
        TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        // GetUtcOffset is positive east of UTC; negating it gives the convention the parameter is
        // compared against, e.g. UTC+9 becomes -540.
        int clientTimeZone = -(int)ts.TotalMinutes;
        // With the client at -540 and a server of 0 this is -32400 s; with both equal it is 0 and
        // Local and Server values coincide.
        _timeOffsetSeconds = (clientTimeZone - serverTimeZoneOffset) * 60;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static void SetServerTime(string utcTimeString) {
        // Reads _timeOffsetSeconds, so SetServerTimeZoneOffset must be called first; if the server
        // string parses to 10:00:00 while the device reads 09:59:50 with a zero offset, the stored
        // difference is +10 s.
        var clientTime = System.DateTime.Now;
        var serverTime = System.DateTime.Parse(utcTimeString); // 서버 시간을 UTF0으로 얻어옴.

         // 5초 마다 동기 시간 확인 시  서버 프레임 예측에 문제가 있어서 로그인 단계에서만 동기화 작업 진행합니다.
        _timeDifferenceBetweenServerAndClientSeconds = ((serverTime - clientTime).TotalSeconds + _timeOffsetSeconds);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool IsBetweenNow(CMDateTime start, CMDateTime end) {
        // Half-open range: now equal to start counts as inside, now equal to end does not.
        var now = CMDateTime.ServerNow;
        return start <= now && now <  end;
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool IsBetween(CMDateTime start, CMDateTime end, CMDateTime conditionTime) {
        // Uses the same half-open rule; null arguments throw because the operators dereference
        // them.
        return start <= conditionTime && conditionTime < end;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static TimeSpan GetLeftTimeSpan_FromUTC(string utcTimeString, bool bMinZero = true){
        // The string is parsed as Local and then measured against ServerNow in server time.
        return ParseFromUTC(utcTimeString).GetLeftTimeSpan(bMinZero);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetLeftTimeString_FromUTC(string utcTimeString, bool bIgnoreSeconds = true, bool bMinZero = true) {
        return ParseFromUTC(utcTimeString).GetLeftTimeString(bIgnoreSeconds, bMinZero);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static TimeSpan GetPastTimeSpan_FromUTC(string utcTimeString) {
        // Positive for instants in the past and negative for future ones; nothing is clamped.
        return ParseFromUTC(utcTimeString).GetPastTimeSpan();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetPastTimeString_FromUTC(string utcTimeString) {
        return ParseFromUTC(utcTimeString).GetPastTimeString();
    }

    //------------------------------------------------------------------------------------------------------------------------
    // 특정 시간(HH:MM:SS)까지 남은 시간을 구함
    public static TimeSpan GetLeftTimeSpan_FromHHMMSS(string timeString, bool bMinZero = true) {
        // Always uses the next occurrence, so the span is at most one day.
        return ParseFromHHMMSS(timeString, true).GetLeftTimeSpan(bMinZero);
    }

    //------------------------------------------------------------------------------------------------------------------------
    // 특정 시간(HH:MM:SS)까지 남은 시간을 구해서 문자로 표현
    public static string GetLeftTimeString_FromHHMMSS(string timeString, bool bIgnoreSeconds = true, bool bMinZero = true) {
        return ParseFromHHMMSS(timeString, true).GetLeftTimeString(bIgnoreSeconds, bMinZero);
    }

    //------------------------------------------------------------------------------------------------------------------------
    // 특정 요일의 특정 시간까지 남은 시간을 구함
    public static TimeSpan GetLeftTimeSpan_FromDayOfWeekAndHHMM(string dayOfWeekHHMM, bool bMinZero = true) {
        // Always uses the next occurrence, so the span is at most about a week.
        return ParseFromDayOfWeekAndHHMM(dayOfWeekHHMM, true).GetLeftTimeSpan(bMinZero);
    }

    //------------------------------------------------------------------------------------------------------------------------
    // 특정 요일의 특정 시간까지 남은 시간을 구해서 문자로 표현
    public static string GetLeftTimeString_FromDayOfWeekAndHHMM(string dayOfWeekHHMM, bool bIgnoreSeconds = true, bool bMinZero = true) {
        return ParseFromDayOfWeekAndHHMM(dayOfWeekHHMM, true).GetLeftTimeString(bIgnoreSeconds, bMinZero);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public TimeSpan GetLeftTimeSpan(bool bMinZero = true) {
        // Clamping to zero keeps instants already past from showing a negative span.
        var t = this - CMDateTime.ServerNow;
        if (bMinZero && t.TotalSeconds < 0)
            t = TimeSpan.Zero;

        return t;
    }
    //------------------------------------------------------------------------------------------------------------------------
    public string GetLeftTimeString(bool bIgnoreSeconds = true, bool bMinZero = true) {
        var t = this - CMDateTime.ServerNow;
        if (bMinZero && t.TotalSeconds < 0)
            t = TimeSpan.Zero;
        
        // This instance version defaults bIgnoreSeconds to true, while the static overload
        // defaults it to false.
        return GetLeftTimeString(t, bIgnoreSeconds);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public TimeSpan GetPastTimeSpan() {
        // Positive when this instant is already past; not clamped.
        return CMDateTime.ServerNow - this;
    }
    //------------------------------------------------------------------------------------------------------------------------
    public string GetPastTimeString() {
        return GetPastTimeString(CMDateTime.ServerNow - this);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetLeftTimeString(TimeSpan ts, bool bIgnoreSeconds = false) {
        // Picks the largest nonzero unit: 1 day 3 h gives Time_DayHour(1, 3), 2 h 5 min gives
        // Time_HourMin(2, 5), 42 s gives Time_Under1Min or Time_Sec(42); a negative span fails
        // every > 0 test and falls to the last two branches.
        if (ts.Days > 0) {
            return Util.FormatTranslationString("Time_DayHour", ts.Days, ts.Hours);
        } else if (ts.Hours > 0) {
            return Util.FormatTranslationString("Time_HourMin", ts.Hours, ts.Minutes);
        } else if (ts.Minutes > 0) {
            return Util.FormatTranslationString("Time_MinSec", ts.Minutes, ts.Seconds);
        } else if (bIgnoreSeconds) {
            return Util.FormatTranslationString("Time_Under1Min");
        } else {
            return Util.FormatTranslationString("Time_Sec", ts.Seconds);
        }
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static string GetPastTimeString(TimeSpan ts) {
        // The minutes branch also takes spans under a minute, which show 0, and negative spans.
        if (ts.Days > 0) {
            return Util.FormatTranslationString("ConnectTime_Days", ts.Days);
        } else if (ts.Hours > 0) {
            return Util.FormatTranslationString("ConnectTime_Hours", ts.Hours);
        } else {
            return Util.FormatTranslationString("ConnectTime_Minutes", ts.Minutes);
        }
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetLeftTimeString_ToDailyResetTime_ByAttendanceDay() {
        // Only the hour, minute and second of today's reset instant are used.
        var conditionTime = ParseFromHHMMSS(ConstVar.DAILY_RESET_TIME, false).ToServerTime();

        // null, Local로 되어있는 CMDateTime 을 서버 시간 기준으로 변경
        var now = GetAttendedAt(); // 로컬시간 to 서버 시간
        // Combines the attendance date with the reset clock; with no attendance recorded the
        // sentinel gives a year-1 date, so the span below clamps to zero.
        var cmDate = new CMDateTime(new DateTime(now.ToServerTime().Year, now.ToServerTime().Month, now.ToServerTime().Day, conditionTime.Hour, conditionTime.Minute, conditionTime.Second), Type.Server);
        // Attending at 06:00 with a 05:00 reset is strictly after that day's reset, so the target
        // becomes the next day's 05:00.
        if (now > cmDate)
            cmDate = cmDate.AddDays(1);

        // Measured from the current server time, not from the attendance time.
        var timeSpan = cmDate - CMDateTime.ServerNow;

        if (timeSpan.TotalMilliseconds < 0)
            timeSpan = TimeSpan.Zero;

        return CMDateTime.GetLeftTimeString(timeSpan, false);
    }


    //------------------------------------------------------------------------------------------------------------------------
    public static string GetLeftTimeString_ToDayOfWeekDailyResetTime_ByAttendanceDay(DayOfWeek dayOfWeek) {
        // 가입일 기준으로 dayOfWeek 요일의 리셋 시간까지 남은 시간 구하기...

        // 가입일 기준으로 최소한 dayOfWeek에 날짜수를 구함
        var attendanceTime = GetAttendedAt();

        // Returns 1..7 for a recorded attendance and -1 only when none is recorded.
        var leftDay = GetLeftDays_ToDayOfWeek_ByAttendanceDay(dayOfWeek);
        if (leftDay < 0)
            return GetLeftTimeString(TimeSpan.Zero, false);

        // 이번 주(가입일) 기준으로 > ToServerTime()로 날짜를 가져와 dayOfWeek 요일의 시간과 합치다.
        DateTime thisWeekDayOfWeekDate = attendanceTime.AddDays(leftDay).ToServerTime();
        DateTime dailyResetTime = ParseFromHHMMSS(ConstVar.DAILY_RESET_TIME, false).ToServerTime();
        // Attended on a Wednesday with Friday as the target, leftDay is 2, so the target is Friday
        // at the reset clock.
        CMDateTime cmDate = new CMDateTime(new DateTime(thisWeekDayOfWeekDate.Year, thisWeekDayOfWeekDate.Month, thisWeekDayOfWeekDate.Day, dailyResetTime.Hour, dailyResetTime.Minute , dailyResetTime.Second), Type.Server);
        // The span can be negative once that day's reset has passed, hence the clamp below.
        TimeSpan timeSpan = cmDate - CMDateTime.ServerNow;
        if (timeSpan.TotalMilliseconds < 0)
            timeSpan = TimeSpan.Zero;

        return GetLeftTimeString(timeSpan, false);
    }
    
    /// <summary>
    /// (7 + target - 1 - attended) % 7 + 1 lies in 1..7: from Wednesday (3) to Friday (5) gives 8 %
    /// 7 + 1 = 2, and the same weekday gives 7 rather than 0.
    /// </summary>
    public static double GetLeftDays_ToDayOfWeek_ByAttendanceDay(DayOfWeek dayOfWeek) {
        var attendanceTime = GetAttendedAt();
        // The overloaded != compares server times against the sentinel returned when no attendance
        // is recorded.
        if (attendanceTime != CMDateTime.InvalidDateTime) {
            // 이번 주 가입일로부터 해당 요일(dayOfWeek)까지 남은 일 수를 리턴한다.
            return (7 + (int)dayOfWeek - 1 - (int)attendanceTime.ToServerTime().DayOfWeek) % 7 + 1;
        }
        else {
            // 오류값 리턴
            return -1;
        }
    }
    /// <summary>
    /// Compares weekdays in server time and is false when no attendance is recorded.
    /// </summary>
    public static bool IsAttendanceDayOfWeek(System.DayOfWeek dayOfWeek) {
        var attDayOfWeek = CMDateTime.GetAttendedAt();
        if (attDayOfWeek != CMDateTime.InvalidDateTime) {
            var serverAttendanceTime = attDayOfWeek.ToServerTime();
            if (dayOfWeek == serverAttendanceTime.DayOfWeek)
                return true;
        }

        return false;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime GetAttendedAt() {
        // Needs the account singleton and its AttendanceInfo to be available; the key lookup
        // decides between a parsed value and the sentinel.
        var ret = MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceInfo.Value;

        if (ret.ContainsKey("AttendedAt")) {
            // Goes through ParseFromUTC, so the result is Local-tagged and shifted on conversion.
            CMDateTime attendedDayTime = CMDateTime.ParseFromUTC(MonoBehaviourSingleton<MyAccountInfo>.Instance.AttendanceInfo.Value["AttendedAt"].Value);
            return attendedDayTime;

        } else
            return CMDateTime.InvalidDateTime;
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetLocalTimeZoneOffsetString() {
        // "zzz" prints the device's offset as sign, hours and minutes, e.g. "+09:00".
        return DateTimeOffset.Now.ToString("zzz");
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static string GetServerTimeZoneOffsetString() {
        // Negates the stored minutes back to the usual sign, so -540 prints "+09:00"; the fixed
        // calendar value only carries the offset.
        return new DateTimeOffset(2018, 1, 1, 0, 0, 0, TimeSpan.FromMinutes(-_serverTimeZoneOffsetMinute)).ToString("zzz");
    }

    #endregion



    //========================================================================================================================
    // operators
    //========================================================================================================================
    #region operators
    // CMDateTime은 무조건 타입을 서버 타임으로 변환해서 연산합니다.

    //------------------------------------------------------------------------------------------------------------------------
    [System.Obsolete("이건 사용하지 마세요. 꼭 ToServerTime(), ToClientTime()을 통해서 사용하세요.")]
    public override string ToString() {
        // Prints the server-converted value with a marker suffix; marked Obsolete so callers
        // convert explicitly.
        return ToServerTime().ToString() + " : ServerTime";
    }
    #endregion



    //========================================================================================================================
    #region C# 표준 DateTime의 함수 흉내내기
    // 필요하면 추가하여 사용합니다.


    public CMDateTime AddDays(double value) {
        // Each Add method applies to the stored value and keeps the tag, so a Local value stays
        // Local and is shifted only when converted.
        return new CMDateTime(_dateTime.AddDays(value), _type);
    }
    public CMDateTime AddHours(double value) {
        return new CMDateTime(_dateTime.AddHours(value), _type);
    }
    public CMDateTime AddMilliseconds(double value) {
        return new CMDateTime(_dateTime.AddMilliseconds(value), _type);
    }
    public CMDateTime AddMinutes(double value) {
        return new CMDateTime(_dateTime.AddMinutes(value), _type);
    }
    public CMDateTime AddMonths(int value) {
        return new CMDateTime(_dateTime.AddMonths(value), _type);
    }
    public CMDateTime AddSeconds(double value) {
        return new CMDateTime(_dateTime.AddSeconds(value), _type);
    }
    public CMDateTime AddTicks(long value) {
        return new CMDateTime(_dateTime.AddTicks(value), _type);
    }
    public CMDateTime AddYears(int value) {
        return new CMDateTime(_dateTime.AddYears(value), _type);
    }




    #endregion

    //========================================================================================================================
    #region IComparable 상속

    int System.IComparable.CompareTo(object obj) {
        // Null sorts before any instance.
        if (object.ReferenceEquals(obj, null))
            return 1;

        // Instances of other types reach the ArgumentException below.
        var compareTime = obj as CMDateTime;
        if (!object.ReferenceEquals(compareTime, null))
            return ToServerTime().CompareTo(compareTime.ToServerTime());

        // Only CMDateTime operands can be ordered this way.
        throw new ArgumentException("Object is not a CMDateTime");
    }


    #endregion



    //========================================================================================================================
    #region 오퍼레이터(+, -, >, < 등등)

    //------------------------------------------------------------------------------------------------------------------------
    public static TimeSpan operator -(CMDateTime d1, CMDateTime d2) {
        // Both sides are converted to server time, so Local and Server values subtract correctly.
        return d1.ToServerTime() - d2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime operator -(CMDateTime d, TimeSpan t) {
        // Keeps the tag, like the Add methods.
        return new CMDateTime(d._dateTime.Add(-t), d._type);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static CMDateTime operator +(CMDateTime d, TimeSpan t) {
        // Copies first so the left operand is left unchanged.
        CMDateTime ret = new CMDateTime(d);
        ret._dateTime = ret._dateTime.Add(t);
        return ret;
    }

    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator ==(CMDateTime d1, CMDateTime d2) {
        // Both null is equal; exactly one null is unequal; otherwise server times are compared.
        if (object.ReferenceEquals(d1, null))
            return object.ReferenceEquals(d2, null);

        if (object.ReferenceEquals(d2, null))
            return object.ReferenceEquals(d1, null);
        
        // Compares converted server times, so a Local and a Server value that name the same
        // instant are equal.
        return d1.ToServerTime() == d2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator !=(CMDateTime d1, CMDateTime d2) {
        // Inherits the null handling of ==.
        return !(d1 == d2);
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator <(CMDateTime t1, CMDateTime t2) {
        // Relational operators have no null checks; a null operand throws NullReferenceException.
        return t1.ToServerTime() < t2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator >(CMDateTime t1, CMDateTime t2) {
        return t1.ToServerTime() > t2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator <=(CMDateTime t1, CMDateTime t2) {
        return t1.ToServerTime() <= t2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------
    public static bool operator >=(CMDateTime t1, CMDateTime t2) {
        return t1.ToServerTime() >= t2.ToServerTime();
    }
    //------------------------------------------------------------------------------------------------------------------------














    #endregion


    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    //========================================================================================================================
    #region 이상의 함수들. Local / Server 시간 변환시 사용하다가, 문제가 많아서 Obsolete 처리해뒀습니다. 레거시 코드가 너무 많이 연결되어 있어서 완전히는 제거하지 못했습니다.
    private Type _type = Type.Local;
    //------------------------------------------------------------------------------------------------------------------------
    [System.Obsolete("직접 사용하지는 마세요. ToServerTime(), ToLocalTime()을 이용하세요.")]
    private DateTime _dateTime = new DateTime(0);
    
    #endregion

}
