/*
 * Fills the panel for a mission event whose progress is split across sub-tables. Start subscribes
 * to the account's mission event data until the panel is disabled. On each emission it pairs every
 * sub-table entry with the reward item under the ItemContainer slot at the same position. It sums
 * the flag counts those items return as current progress and the sizes of each entry's Count node
 * as the target. It then reads the completion reward from a separately named table, writes the
 * description, and hands both totals to the completion reward item.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType006_Panel : MissionEventParentPanel
{
    public CustomText Desc;
    public Transform[] ItemContainer;
    public MissionEventType006_CompleteRewardItem MissionEventType006_CompleteRewardItem_;

    private List<MissionEventType006_RewardItem> _missoinEventType006_RewardItems = new List<MissionEventType006_RewardItem>();

    void Awake()
    {

    }

    void Start()
    {
        this._missoinEventType006_RewardItems.Clear();
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
        {
            // Nothing is built until the base panel has table info and a time event id.
            if (GetMissionEventTableInfo() == null || string.IsNullOrEmpty(this._timeEventId)) return;
            int index = 0;
            int destCount = 0;
            int totalFlagCount = 0;
            // ItemContainer needs at least as many slots as there are sub-table entries, because
            // index walks both together.
            foreach (var subTableInfo in GetMissionEventSubTableInfo())
            {
                var rewardItem = this.ItemContainer[index].GetComponentInChildren<MissionEventType006_RewardItem>();
                this._missoinEventType006_RewardItems.Add(rewardItem);
                totalFlagCount += rewardItem.Init(this._missionEventIndex, subTableInfo, GetMissionEventInfo());
                // The target is the number of entries in each Count node, so two sub-tables with 3
                // and 2 entries give 5.
                destCount += subTableInfo["Count"].Count;
                index += 1;
            }

            var missionEventTableInfo = GetMissionEventTableInfo();
            string tableName = missionEventTableInfo["Params"]["CompleteInfoTable"].Value;
            var completeInfo = JSONManager.GetSJObject(tableName);
            // Only the first row of the completion table and its first reward are used.
            var reward = completeInfo.GetValueByIndex(0)["Rewards"][0];

            // The Index argument is passed only when the reward has one, otherwise null.
            string rewardTypeName =
                MonoBehaviourSingleton<DynamicItem>.Instance.GetName(reward["Type"].Value
                , (reward.ContainsKey("Index")) ? reward["Index"] : null
                , false);
            // The doubled braces come out as literal braces, so index "3" gives the key
            // "{MissionEvent_3_Desc}".
            string key = string.Format("{{MissionEvent_{0}_Desc}}", this._missionEventIndex);
            Desc.SetText(key, destCount, rewardTypeName);

            MissionEventType006_CompleteRewardItem_.Init(this._missionEventIndex, reward, totalFlagCount, destCount);
        }).AddTo(this);
    }
}
