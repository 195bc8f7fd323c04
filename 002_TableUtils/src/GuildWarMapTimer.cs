/*
 * Drives the guild-war phase clock. SetData picks day or night artwork for the given state, loads
 * the background, track and hand sprites, and starts a once-a-second update. Each tick reads the
 * current state from GuildWarManager and shows the time left as hours:minutes:seconds. It also
 * moves the hand and the track fill along a half circle by the fraction of the state's span that
 * has passed. The button shows a tooltip with the time left and, for some states, a description of
 * how the state ends.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarMapTimer : MonoBehaviour
{
    /// <summary>
    /// Distance from the clock centre at which the hand's pivot is placed.
    /// </summary>
    const float     radius = 60;
    private MyEnum.GuildWarStateType _guildWarStateType;

    public ExtendButton Button;
    public Image        TimerImage;
    public Image        TimerTrackImage;
    public Image        TimerHandImage;
    public CustomText   PhaseText;
    public CustomText   LeftTimeToPhaseEndText;

    void Awake()
    {
        // The track is drawn as a fill so UpdateTimer can grow it through fillAmount; origin 3
        // with counter-clockwise filling makes it start from the side where the hand starts.
        TimerTrackImage.type           = Image.Type.Filled;
        TimerTrackImage.fillOrigin     = 3;
        TimerTrackImage.fillClockwise  = false;

        Button.OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                var excuteDescTs       = string.Empty;
                var leftTimeToStateEnd = string.Empty;

                var gvGuildWarState = GuildWarManager.Instance.GuildWarState.Value;
                var stateName       = Util.FormatTranslationString(ConstVar.GuildWarStateTypeNames_ByGuildWarStateType[ _guildWarStateType ]);

                leftTimeToStateEnd = Util.FormatTranslationString("GuildWar_LeftTimeToState", stateName, TimeManager.GetLeftTimeInFormatToDayHHMM(gvGuildWarState.EndAt));

                // The description key is built from the state passed to SetData, while the switch
                // below tests the manager's current state.
                var stateEndTs = "GuildWar_StateEndDesc_" + ConstVar.GuildWarStateTypes_AsString[ (int)_guildWarStateType ];
                switch (gvGuildWarState.GuildWarStateType)
                {
                case MyEnum.GuildWarStateType.Ready:
                case MyEnum.GuildWarStateType.Prepare:
                case MyEnum.GuildWarStateType.Match:
                    break;

                case MyEnum.GuildWarStateType.FirstHalf:
                    // For the first half the description receives the whole span of the state,
                    // EndAt minus StartAt, not the time remaining.
                    var leftMatchTime = gvGuildWarState.EndAt - gvGuildWarState.StartAt;
                    excuteDescTs      = Util.FormatTranslationString(stateEndTs, TimeManager.GetLeftTimeInFormat(leftMatchTime, false));
                    break;

                case MyEnum.GuildWarStateType.Break:
                case MyEnum.GuildWarStateType.SecondHalf:
                    excuteDescTs = Util.FormatTranslationString(stateEndTs);
                    break;

                case MyEnum.GuildWarStateType.Reward:
                    break;
                }

                MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(leftTimeToStateEnd, excuteDescTs, gameObject);
            })
            .AddTo(this);
    }

    public void SetData( MyEnum.GuildWarStateType guildWarStateType )
    {
        _guildWarStateType = guildWarStateType;

        // Ready, Prepare, Match and Reward leave both names empty, so the paths below are then
        // built from an empty name.
        string bg = string.Empty;
        string bgGauge = string.Empty;

        switch ( guildWarStateType )
        {
        case MyEnum.GuildWarStateType.Ready:
        case MyEnum.GuildWarStateType.Prepare:
        case MyEnum.GuildWarStateType.Match:
        case MyEnum.GuildWarStateType.Reward:
            break;

        case MyEnum.GuildWarStateType.FirstHalf:
        case MyEnum.GuildWarStateType.SecondHalf:
            bg = "timerbg_day";
            bgGauge = "timerbg_day_gauge";
            break;

        case MyEnum.GuildWarStateType.Break:
            bg = "timerbg_night";
            bgGauge = "timerbg_night_gauge";
            break;
        }

        var sBGPath      = ResourceManager.GetGuildWarImagePath(bg);
        var sGaugeBGPath = ResourceManager.GetGuildWarImagePath(bgGauge);
        var sHandPath    = ResourceManager.GetGuildWarImagePath("timerhand");

        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite( sBGPath, TimerImage, MyEnum.RESOURCE_GROUP.USE_INSTANT );
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite( sGaugeBGPath, TimerTrackImage, MyEnum.RESOURCE_GROUP.USE_INSTANT );
        MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite( sHandPath, TimerHandImage, MyEnum.RESOURCE_GROUP.USE_INSTANT );

        PhaseText.text            = Util.FormatTranslationString( ConstVar.GuildWarStateTypeNames_ByGuildWarStateType[ guildWarStateType ] );
        LeftTimeToPhaseEndText.text = string.Empty;

        // StartWith(-1) runs the first update at once instead of a second later; the subscription
        // ends when the object is disabled.
        Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(-1)
                  .TakeUntilDisable(this)
                  .Subscribe(_ => UpdateTimer() )
                  .AddTo(this);
    }

    void UpdateTimer()
    {
        var gvGuildWarState = GuildWarManager.Instance.GuildWarState.Value;

        var leftTime = TimeManager.GetLeftServerTimeTo( gvGuildWarState.EndAt );
        {
            if (leftTime.TotalMinutes < 1d)
            {
                LeftTimeToPhaseEndText.SetText( "{GuildWar_ClosingImminent}" );
            }
            else
            {
                // TotalHours keeps spans longer than a day in the hour field: 26 hours 5 minutes 9
                // seconds shows 26:05:09.
                LeftTimeToPhaseEndText.text = string.Format( "{0}:{1}:{2}", ( (int)leftTime.TotalHours ).ToString("00"), leftTime.Minutes.ToString("00"), leftTime.Seconds.ToString("00") );
            }

        }

        var totalTime = gvGuildWarState.EndAt - gvGuildWarState.StartAt;
        var passedTime = TimeManager.GetServerNow() - gvGuildWarState.StartAt;

        float total = (float)totalTime.TotalSeconds;
        float passed = (float)passedTime.TotalSeconds;

        // rate is the passed fraction of the span; the angle runs from π to 2π and is capped
        // there, so rate 0 puts the hand at (-60, 0), rate 0.5 at (0, -60), and rate 1 or more at
        // (60, 0).
        var rate = Util.SafeDivision(passed, total);

        // Cal radian
        var Angle = Mathf.Min(rate * Mathf.PI + Mathf.PI, 2 * Mathf.PI);
        var dx = Mathf.Cos( Angle ) * radius;
        var dy = Mathf.Sin( Angle ) * radius;

        TimerHandImage.rectTransform.SetPositionOfPivot( new Vector2( dx, dy ) );
        // Capped at half a fill, so a finished state shows a half circle, the same arc the hand
        // covers.
        TimerTrackImage.fillAmount = Mathf.Min( rate * 0.5f, 0.5f );
    }
}
