/*
 * Fills the battle flag mission event panel from the MissionEventBattleflagInfo table and the
 * player's mission event data. Start subscribes to MyAccountInfo.MissionEventDatas. On each
 * emission it walks every table row and pairs row N with the MissionEventBattleflagItem under
 * ItemContainer[N]. It then sums the flags earned and the flags possible, and uses both for the
 * description text and the complete reward progress item.
 */
using System.Collections.Generic;

using System.Linq;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class MissionEventBattleflagPanel : MissionEventParentPanel
{
    public CustomText Desc;
    public Transform[] ItemContainer;
    public MissionEventBattleflagProgressItem MissionEventBattleflagProgressItem_;

    private List<MissionEventBattleflagItem> _missoinEventBattleflagItems = new List<MissionEventBattleflagItem>();

    private void Awake()
    {
    }

    private void Start()
    {
        // The table is read once in Start and reused by every later emission of the subscription.
        var tableInfos = JSONManager.GetSJObject("MissionEventBattleflagInfo");
        _missoinEventBattleflagItems.Clear();
        // TakeUntilDisable ends the subscription when this object is disabled, so updates stop
        // while the panel is hidden.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
                {
                    var listIndex = 0;
                    var maxFlagCount = 0;
                    var totalFlagCount = 0;
                    tableInfos.AsObject.GetAsDictionary().Values.ToList().ForEach(tableInfo =>
                            {
                                var battleflagItem = ItemContainer[listIndex].GetComponentInChildren<MissionEventBattleflagItem>();
                                _missoinEventBattleflagItems.Add(battleflagItem);
                                // Init returns this row's earned flag count, which is added into
                                // the running total.
                                totalFlagCount += battleflagItem.Init(tableInfo, MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[MyEnum.MissionEventType.Battleflag.ToString()]);
                                // The maximum counts the entries of each row's Count node, so rows
                                // with 3 and 5 entries give a maximum of 8.
                                maxFlagCount += tableInfo["Count"].Count;
                                ++listIndex;
                            });

                    var completeRewardInfo = JSONManager.GetSJObject("MissionEventBattleflagCompleteRewardInfo")["Complete"]["Rewards"][0];
                    var rewardName = MonoBehaviourSingleton<DynamicItem>.Instance.GetName(completeRewardInfo["Type"].Value, completeRewardInfo.ContainsKey("Index") ? completeRewardInfo["Index"] : null);
                    Desc.SetText("{MissionEvent_Battleflag_Desc}", maxFlagCount, rewardName);
                    MissionEventBattleflagProgressItem_.Init(completeRewardInfo, totalFlagCount, maxFlagCount);
                }).AddTo(this);
    }

    private void OnEnable()
    {
    }
}
