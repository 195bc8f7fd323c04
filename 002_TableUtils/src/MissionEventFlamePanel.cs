/*
 * Fills the flame mission event panel the same way as the battle flag panel, but from the
 * MissionEventFlameInfo table and the Flame entry of the player's mission event data. Each
 * emission of MyAccountInfo.MissionEventDatas pairs table row N with the MissionEventFlameItem
 * under ItemContainer[N]. ItemContainer therefore needs at least as many entries as the table has
 * rows.
 */
using System.Collections.Generic;

using System.Linq;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class MissionEventFlamePanel : MissionEventParentPanel
{
    public CustomText Desc;
    public Transform[] ItemContainer;
    public MissionEventFlameProgressItem MissionEventFlameProgressItem_;

    private List<MissionEventFlameItem> _missoinEventFlameItems = new List<MissionEventFlameItem>();

    private void Awake()
    {
    }

    private void Start()
    {
        var tableInfos = JSONManager.GetSJObject("MissionEventFlameInfo");
        _missoinEventFlameItems.Clear();
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
                {
                    var listIndex = 0;
                    var maxFlagCount = 0;
                    var totalFlagCount = 0;
                    tableInfos.AsObject.GetAsDictionary().Values.ToList().ForEach(tableInfo =>
                            {
                                var flameItem = ItemContainer[listIndex].GetComponentInChildren<MissionEventFlameItem>();
                                _missoinEventFlameItems.Add(flameItem);
                                // Each item's Init returns its earned count, which feeds the total
                                // shown against the maximum.
                                totalFlagCount += flameItem.Init(tableInfo, MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[MyEnum.MissionEventType.Flame.ToString()]);
                                maxFlagCount += tableInfo["Count"].Count;
                                ++listIndex;
                            });

                    // Only the first entry of Complete.Rewards is used, both for the reward name
                    // in the description and for the progress item's icon.
                    var completeRewardInfo = JSONManager.GetSJObject("MissionEventFlameCompleteRewardInfo")["Complete"]["Rewards"][0];
                    var rewardName = MonoBehaviourSingleton<DynamicItem>.Instance.GetName(completeRewardInfo["Type"].Value, completeRewardInfo.ContainsKey("Index") ? completeRewardInfo["Index"] : null);
                    Desc.SetText("{MissionEvent_Flame_Desc}", maxFlagCount, rewardName);
                    MissionEventFlameProgressItem_.Init(completeRewardInfo, totalFlagCount, maxFlagCount);
                }).AddTo(this);
    }

    private void OnEnable()
    {
    }
}
