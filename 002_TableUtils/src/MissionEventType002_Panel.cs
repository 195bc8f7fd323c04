/*
 * Mission event screen that lays out one reward item per container, all sharing sub-table 0 and
 * differing only by slot index. Init, called directly or on each mission event data update while
 * enabled, runs the base setup and stops if the progress data is empty. Otherwise it finds the
 * reward item in each container, initialises it with the event Index, sub-table, slot i and
 * progress, then reparents it to that container at zero offset and unit scale.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ミッションイベントの画面
/// </summary>
public class MissionEventType002_Panel : MissionEventParentPanel
{
    /// <summary>
    /// アイテムの描画する場所
    /// </summary>
    public Transform[] ItemContainer;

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

        var missionEventTable = GetMissionEventTableInfo();
        var missionEventSubTable = GetMissionEventSubTableInfo(0);
        var missionEventInfo = GetMissionEventInfo();
        if (missionEventInfo.Count == 0)
        {
            return;
        }

        // 報酬アイテムの初期化
        for (int i = 0; i < ItemContainer.Length; i++)
        {
            var rewardItem = ItemContainer[i].GetComponentInChildren<MissionEventType002_RewardItem>();
            rewardItem.Init(missionEventTable["Index"].Value, missionEventSubTable, i, missionEventInfo);
            rewardItem.transform.SetParent(ItemContainer[i]);
            rewardItem.transform.localPosition = Vector3.zero;
            rewardItem.transform.localScale = Vector3.one;
            rewardItem.SetActive(true);
        }
    }
}
