/*
 * Mission event screen that fills a fixed array of reward items, one per sub-table slot. Init,
 * called directly or again on every mission event data update while enabled, runs the base setup.
 * If the event progress data is non-empty it then initialises item i with the event table Index,
 * sub-table i and the progress data, and shows it.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ミッションイベントの画面
/// </summary>
public class MissionEventType001_Panel : MissionEventParentPanel
{
    /// <summary>
    /// 報酬の表示用のアイテム
    /// </summary>
    public MissionEventType001_RewardItem[] RewardItems;

    private CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// 有効化時
    /// </summary>
    private void OnEnable()
    {
        // ミッションイベント情報が更新されたら発火
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Updates are ignored until both a table and an event id have been set.
                if (GetMissionEventTableInfo() == null || string.IsNullOrEmpty(_timeEventId))
                {
                    return;
                }
                Init(_timeEventId);                
            })
            .AddTo(this);
    }

    /// <summary>
    /// ミッションイベントの初期化
    /// </summary>
    /// <param name="timeEventId"></param>
    public override void Init(string timeEventId)
    {
        base.Init(timeEventId);

        _disposable.Clear();
	    
        var missionEventTable = GetMissionEventTableInfo();
        var missionEventInfo = GetMissionEventInfo();
        if (missionEventInfo.Count == 0)
        {
            return;
        }

        // 報酬アイテムの初期化
        for (int i = 0; i < RewardItems.Length; i++)
        {
            var missionEventSubTable = GetMissionEventSubTableInfo(i);
            RewardItems[i].Init(missionEventTable["Index"].Value, missionEventSubTable, missionEventInfo);
            RewardItems[i].SetActive(true);
        }
    }
}
