/*
 * Shows the server clock's time, date and UTC offset in a tooltip. Each Init call reads the server
 * time once and formats it for the player's language.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class TooltipServerClock : TooltipParent
{
    public CustomText TitleText;
    public CustomText TimeText;
    public CustomText DateText;

    public void Init()
    {
        var now = CMDateTime.ServerNow;
        var culture = new CultureInfo("en-US");

        // Languages not listed keep en-US. The format patterns come from the translation table, so
        // the culture only decides localized month, day and AM/PM names.
        switch (SystemSetting.SystemLanguage)
        {
            case SystemLanguage.Korean: culture = new CultureInfo("ko-KR"); break;
            case SystemLanguage.Japanese: culture = new CultureInfo("ja-jp"); break;
            case SystemLanguage.ChineseSimplified: culture = new CultureInfo("zh-cn"); break;
            case SystemLanguage.ChineseTraditional: culture = new CultureInfo("zh-hk"); break;
        }

        var timeFormat = TableUtils.Tables.TranslationString.Get("TooltipServerClock_TimeFormat");
        var dateFormat = TableUtils.Tables.TranslationString.Get("TooltipServerClock_DateFormat");

        TitleText.SetText("{TooltipServerClock_Title}(UTC{0})", CMDateTime.GetServerTimeZoneOffsetString());
        // ToServerTime converts the captured moment, so time and date come from the same instant.
        TimeText.SetText(now.ToServerTime().ToString(timeFormat, culture));
        DateText.SetText(now.ToServerTime().ToString(dateFormat, culture));
    }
}
