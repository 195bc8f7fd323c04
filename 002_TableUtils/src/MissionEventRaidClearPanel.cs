/*
 * Rebuilds the boss raid clear mission list each time the account's mission event data changes
 * while the panel is enabled. On each update it first releases every pooled layout item. Then,
 * only if the data holds a RaidClear entry, it gets one MissionEventRaidClearItem per child of the
 * MissionEventRaidClearInfo table and passes it that table row along with the RaidClear event
 * data.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using SimpleJSON;
using System;

/// <summary>
/// ミッションイベント ボスレイドクリア(ver.2)パネル
/// </summary>
public class MissionEventRaidClearPanel : MissionEventParentPanel
{
    /// <summary>
    /// レイアウト処理用の制御クラス
    /// </summary>
    public CustomLayoutManager CustomLayoutManager_;

    private CompositeDisposable _disposable = new CompositeDisposable();

    private void OnEnable()
    {
        // タイムイベント情報が更新されたら発火
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Releasing first keeps rows from piling up across repeated updates; when the
                // RaidClear key is absent the list is left empty.
                CustomLayoutManager_.ReleaseAll();
            
                if (MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.ContainsKey(MyEnum.MissionEventType.RaidClear.ToString()))
                {
                    SimpleJSON.JSONNode tableInfos = JSONManager.GetSJObject(string.Format("MissionEventRaidClearInfo"));

                    // テーブルごとに
                    tableInfos.Childs.ToList()
                        .ForEach(tableInfo =>
                        {
                            var item = CustomLayoutManager_.Get<MissionEventRaidClearItem>();
                            item.Init(tableInfo, MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[MyEnum.MissionEventType.RaidClear.ToString()]);
                        });
                }
            })
            .AddTo(this);
    }
}
