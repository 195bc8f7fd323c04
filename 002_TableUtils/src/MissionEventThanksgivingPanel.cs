/*
 * Rebuilds the Thanksgiving mission list each time the account's mission event data changes while
 * enabled. It releases all pooled items, then, only if a Thanksgiving entry exists, creates one
 * MissionEventThanksgivingItem per child of the MissionEventThanksgivingInfo table and initialises
 * it with that row and the Thanksgiving event data. The subscription ends on disable and is made
 * again in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using SimpleJSON;
using System;

public class MissionEventThanksgivingPanel : MissionEventParentPanel
{
    /// <summary>
    /// レイアウト処理用の制御クラス
    /// </summary>
    public CustomLayoutManager CustomLayoutManager_;

    private void OnEnable()
    {
        // タイムイベント情報が更新されたら発火
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                CustomLayoutManager_.ReleaseAll();

                if (MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.ContainsKey(MyEnum.MissionEventType.Thanksgiving.ToString()))
                {
                    SimpleJSON.JSONNode tableInfos = JSONManager.GetSJObject(string.Format("MissionEventThanksgivingInfo"));

                    // テーブルごとに
                    tableInfos.Childs.ToList()
                        .ForEach(tableInfo =>
                        {
                            var item = CustomLayoutManager_.Get<MissionEventThanksgivingItem>();
                            item.Init(tableInfo, MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[MyEnum.MissionEventType.Thanksgiving.ToString()]);
                        });
                }
            })
            .AddTo(this);
    }
}
