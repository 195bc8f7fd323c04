/*
 * Shows a world job event panel: its name and description, end time and time left, the player's
 * rank percentile, and a state line for the time limit or result. Init finds the time event's
 * account data, reads the world job event index, fills the name and description from the table,
 * and starts a one-second ticker that redraws the live text. The ticker reads the event's account
 * data again on each tick, so changes on the account side appear within a second. The three
 * getters share the stored index and return null while it is empty.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WorldJobEventSubPanelBase : CommonJobEventSubPanelBase
{
    public CustomText WorldJobEventName;
    public CustomText WorldJobEventDesc;

    public CustomText EndTimeAndLeftTime;
    public CustomText LimitLeftTime;

    public CustomText MyRankPercent;

    /// <summary>
    /// Set by Init from the time event's custom parameters; the getters below read it.
    /// </summary>
    protected string _worldJobEventIndex;

    private CompositeDisposable _disposable;

    public WorldJobEventSubPanelBase()
    {
		_disposable = new CompositeDisposable();
    }

    public override void Init(string timeEventId)
    {
        base.Init(timeEventId);

        JSONNode jTimeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
        if (jTimeEventData == null)
        {
            return;
        }

        _worldJobEventIndex = jTimeEventData["CustomParams"]["WorldJobEventIndex"].Value;
        // Disposes any ticker left from an earlier Init, so calling Init again does not leave two
        // tickers writing to the same text.
        _disposable.Clear();

        JSONNode jWorldJobEventInfo = GetWorldJobEventInfo();

        WorldJobEventName.SetText(jWorldJobEventInfo["Name"]);
        WorldJobEventDesc.SetText(jWorldJobEventInfo["Desc"]);

        var endAt = base.GetEndAt();
        // StartWith(-1) gives one run right away, so the text is filled without waiting a second.
        // The ticker stops when the object is disabled or destroyed.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(-1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                var endAtText = endAt.ToLocalTime().ToString("MM/dd HH:mm");
                var leftTimeText = endAt.GetLeftTimeString();

                EndTimeAndLeftTime.SetText("{WorldJobEventReward_EndTimeAndLeftTime}", endAtText, CMDateTime.GetLocalTimeZoneOffsetString(), leftTimeText);

                JSONNode jWorldJobEventData = GetWorldJobEventData();
                // With no account data for this event, only the end-time text is updated; the rank
                // and state text keep what they last showed.
                if (jWorldJobEventData == null || jWorldJobEventData.Count == 0)
                {
                    return;
                }

                else if (jWorldJobEventData.ContainsKey("Rank") && jWorldJobEventData["Rank"].AsInt != 0)
                {
                    // A nonzero Rank counts as having taken part, and the percentile is shown as a
                    // whole number, for example 12 becomes "12%".
                    MyRankPercent.SetText("{WorldJobEvent_MyRankPercent}", jWorldJobEventData["Percentile"].AsInt + "%");
                }
                else
                {
                    MyRankPercent.SetText("{WorldJobEvent_MyRankPercent}", UnityEngine.UI.CustomText.translateText("{WorldJobEvent_NotParticipated}"));
                }

                // The state string is parsed into the enum on every tick. States other than these
                // three leave LimitLeftTime as it was.
                switch ((MyEnum.WorldJobEventState)Enum.Parse(typeof(MyEnum.WorldJobEventState), jWorldJobEventData["State"].Value))
                {
                    case MyEnum.WorldJobEventState.Ready:
                        // LimitLeftTime.
                        int limitMinutes = jTimeEventData["CustomParams"]["LimitMinutes"].AsInt;
						var startAt = GetStartAt();
                        // For example, with a start of 10:00 and LimitMinutes 30, limitAt is
                        // 10:30. Once server time passes it, the text is cleared.
                        var limitAt = startAt.AddMinutes(limitMinutes);

                        if (limitAt < CMDateTime.ServerNow)
                        {
                            LimitLeftTime.SetText(string.Empty);
                        }
                        else
                        {
                            string limitDeadline = limitAt.GetLeftTimeString();
                            LimitLeftTime.SetText("{WorldJobEvent_LimitLeftTime}", limitDeadline);
                        }
                        break;
                    case MyEnum.WorldJobEventState.Calculating:
                        LimitLeftTime.SetText("{WorldJobEvent_Calculating}");
                        break;
                    case MyEnum.WorldJobEventState.Complete:
                        LimitLeftTime.SetText("{WorldJobEvent_Complete}");
                        break;
                }
            })
            .AddTo(_disposable)
            .AddTo(this);
    }

    protected JSONNode GetWorldJobEventInfo()
    {
        if (string.IsNullOrEmpty(_worldJobEventIndex))
        {
            return null;
        }

        return TableUtils.Tables.WorldJobEventInfo.Get(_worldJobEventIndex);
    }

    protected List<JSONNode> GetWorldJobInfo()
    {
        if (string.IsNullOrEmpty(_worldJobEventIndex))
        {
            return null;
        }

        // Gives every job row that belongs to this event as a list, or null when no index is set.
        return TableUtils.Tables.WorldJobInfo.GetByWorldJobEventIndex(_worldJobEventIndex).ToList();
    }

    protected JSONNode GetWorldJobEventData()
    {
        if (string.IsNullOrEmpty(_worldJobEventIndex))
        {
            return null;
        }

        // Reads the current value of the account's per-event data, keyed by event index.
        return MonoBehaviourSingleton<MyAccountInfo>.Instance.WorldJobEventDatas.Value[_worldJobEventIndex];
    }
}
