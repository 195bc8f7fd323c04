/*
 * Base panel that ties a mission event panel to one time event. Init records the time event ID,
 * reads the mission event index from the event's CustomParams, and starts a once-per-second timer
 * that keeps the end time and remaining time text current. The protected getters use that index to
 * read the event's table row, the player's event data and the sub table named after the index. The
 * guarded getters return null until Init has found the time event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ミッションイベントの親画面
/// </summary>
public class MissionEventParentPanel : MonoBehaviour
{
    /// <summary>
    /// 定型文処理 {10/30 00:00}
    /// </summary>
    public CustomText EndTimeAndLeftTime;

    /// <summary>
    /// タイムイベントのID
    /// </summary>
    protected string _timeEventId;

    /// <summary>
    /// ミッションイベントのインデックス
    /// </summary>
    protected string _missionEventIndex;

    /// <summary>
    /// 親画面の初期化
    /// </summary>
    /// <param name="timeEventId"></param>
    public virtual void Init(string timeEventId)
    {
        // タイムイベントIDを設定
        _timeEventId = timeEventId;

        // ミッションイベントのインデックスを取得
        var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
        // An unknown time event ID returns here, before the old timer is cleared, so any earlier
        // index and timer stay in place.
        if (timeEventData == null)
        {
            return;
        }
        _missionEventIndex = timeEventData["CustomParams"]["MissionEventIndex"].Value;

        // Disposes the timer from an earlier Init so that repeated calls do not stack timers.
        _disposable.Clear();

        var endAt = GetEndAtByLocalTimeBase();

        // 定型文の設定
        Observable.Interval(TimeSpan.FromSeconds(1))
            .StartWith(-1)
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                // 定型文処理データの取得
                var endTime = endAt.ToString("MM/dd HH:mm");
                // StartWith(-1) runs the first update at once instead of after one second, and
                // each update recomputes the remaining time.
                var leftTimeSpan = TimeManager.GetLeftServerTimeFromLocalTimeTo(endAt);
                // Once the end time has passed, zero remaining is shown instead of a negative
                // span.
                if (leftTimeSpan.TotalSeconds < 0)
                {
                    leftTimeSpan = TimeSpan.FromSeconds(0);
                }
                var leftTimeText = TimeManager.GetLeftTimeInFormat(leftTimeSpan);

                // 定型文処理
                var key = string.Format("{{MissionEvent_{0}_EndTime}}", _missionEventIndex);
                EndTimeAndLeftTime.SetText(key, new object[] {
                    endTime,
                    TimeManager.GetLocalTimeZoneOffsetString(),
                    leftTimeText
                });
            })
            .AddTo(_disposable)
            .AddTo(this);
    }

    /// <summary>
    /// クエストの開始日時を、ログイン時刻をベースとしたローカル時刻で取得
    /// </summary>
    /// <returns></returns>
    public DateTime GetStartAtByLocalTimeBase()
    {
        JSONNode timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(_timeEventId);
        var startAt = DateTime.Parse(timeEventData["TimeLimitParams"]["StartAt"].Value);
        return TimeManager.ConvertToLocalTimeFromServerTime(startAt);
    }

    /// <summary>
    /// クエストの終了日時を、ログイン時刻をベースとしたローカル時刻で取得
    /// </summary>
    /// <returns></returns>
    private DateTime GetEndAtByLocalTimeBase()
    {
        JSONNode timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(_timeEventId);
        var endAt = DateTime.Parse(timeEventData["TimeLimitParams"]["EndAt"].Value);
        return TimeManager.ConvertToLocalTimeFromServerTime(endAt);
    }

    /// <summary>
    /// クエストの情報を取得
    /// </summary>
    /// <returns></returns>
    protected JSONNode GetMissionEventTableInfo()
    {
        if (string.IsNullOrEmpty(_missionEventIndex))
        {
            return null;
        }
        return TableUtils.Tables.MissionEventInfo.Get(_missionEventIndex);
    }

    /// <summary>
    /// クエストの情報を取得
    /// </summary>
    /// <returns></returns>
    protected JSONNode GetMissionEventInfo()
    {
        if (string.IsNullOrEmpty(_missionEventIndex))
        {
            return null;
        }
        // Unlike GetMissionEventTableInfo, this reads the player's live event data keyed by the
        // same index.
        return MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[_missionEventIndex];
    }

    /// <summary>
    /// クエストのサブ情報を取得
    /// </summary>
    /// <returns></returns>
    protected JSONNode GetMissionEventSubTableInfo(int order)
    {
        if (string.IsNullOrEmpty(_missionEventIndex))
        {
            return null;
        }
        var tableJsonNode = JSONManager.GetSJObject(string.Format("MissionEvent{0}Info", _missionEventIndex));
        // order is a position among the sub table's rows, not a key.
        return tableJsonNode.GetValueByIndex(order);
    }

    /// <summary>
    /// クエストのサブ情報を取得
    /// </summary>
    /// <returns></returns>
    protected IEnumerable<JSONNode> GetMissionEventSubTableInfo()
    {
        var tableJsonNode = JSONManager.GetSJObject(string.Format("MissionEvent{0}Info", _missionEventIndex));
        for (int i = 0; i < tableJsonNode.Count; i++)
        {
            yield return tableJsonNode.GetValueByIndex(i);
        }
    }
    #region

    /// <summary>
    /// Holds only the end time timer so that a later Init can cancel it.
    /// </summary>
    private CompositeDisposable _disposable = new CompositeDisposable();

    #endregion

    /// <summary>
    /// Empty hook that derived panels can override to react when the panel is shown.
    /// </summary>
    public virtual void OnShowPanel()
    {
    }
}
