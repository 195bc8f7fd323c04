/*
 * Shows one rank-reward band of a world job event: its percent title, its reward icons and a
 * receive button whose state comes from the account's event data. Awake wires the button once, and
 * the click reads the event index stored by the latest Init, so Init must run before a click has a
 * target. Init can run again to repaint the row for new data.
 */
using SimpleJSON;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class WorldJobRankRewardItem : CustomLayoutItem
{
    public UnityEngine.UI.CustomText Name;
    public PropertyIcon[] RewardIcons;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject ReceiveRewardEffect;
    public GameObject Completed;

    int[] _rankRewardPercents;
    int _rankPercentIndex;

    string _worldJobEventIndex;

    protected override void Awake()
    {
        base.Awake();

        // TakeUntilDestroy ends this subscription with the object; the request result is not
        // handled here.
        ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.WorldJobEvent_ReceiveRankReward_AsObservable(_worldJobEventIndex).Subscribe();
        });
    }

    // index : RankReward1~3
    public void Init(int[] rankRewardPercents, int rankPercentIndex, string worldJobEventIndex)
    {
        this._rankRewardPercents = rankRewardPercents;
        this._rankPercentIndex = rankPercentIndex;
        this._worldJobEventIndex = worldJobEventIndex;

        // The title shows this band's threshold, for example 30 for percents {10,30,50} at index
        // 1.
        Name.SetText("{WorldJobEvent_RankRewardItemTitle}", this._rankRewardPercents[rankPercentIndex]);

        var worldJobEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.WorldJobEventDatas.Value[worldJobEventIndex];

        // This early return leaves the icons and buttons as an earlier Init set them.
        if (worldJobEventData == null || worldJobEventData.Count == 0)
        {
            // 랭크 정보가 없음.
            return;
        }

        var iTableTableNode = TableUtils.Tables.WorldJobEventInfo.Get(worldJobEventIndex);
        // Builds the table key from the threshold: 30 becomes "RankRewardsFor30Percent".
        string rankRewardTableKey = "RankRewardsFor" + this._rankRewardPercents[rankPercentIndex].ToString() + "Percent";
        for (int i = 0; i < RewardIcons.Length; i++)
        {
            if (i < iTableTableNode[rankRewardTableKey].Count)
                RewardIcons[i].InitByRewardJSON(iTableTableNode[rankRewardTableKey][i], MyEnum.RareEffectType.Default);
            else
                RewardIcons[i].SetActive(false);
        }

        // Enum.Parse throws if the State text is not a member name.
        var worldJobEventState = (MyEnum.WorldJobEventState)Enum.Parse(typeof(MyEnum.WorldJobEventState), worldJobEventData["State"].Value);

        // A state not listed here leaves the button and Completed as they were.
        switch (worldJobEventState)
        {
            case MyEnum.WorldJobEventState.Ready:
                ShortCutButton.SetActive(false);
                ReceiveRewardButton.SetActive(true);
                ReceiveRewardButton.interactable = false;
                Completed.SetActive(false);
                break;

            case MyEnum.WorldJobEventState.Calculating:
                ShortCutButton.SetActive(false);
                ReceiveRewardButton.SetActive(true);
                ReceiveRewardButton.interactable = false;
                Completed.SetActive(false);
                break;

            case MyEnum.WorldJobEventState.Complete:
                ShortCutButton.SetActive(false);

                // A rank of 0 keeps the button disabled.
                if (worldJobEventData.ContainsKey("Rank") && worldJobEventData["Rank"].AsInt == 0)
                {
                    ReceiveRewardButton.SetActive(true);
                    ReceiveRewardButton.interactable = false;
                    Completed.SetActive(false);
                }
                else if (this._rankRewardPercents[this._rankPercentIndex] < worldJobEventData["Percentile"].AsInt)
                {
                    ReceiveRewardButton.SetActive(true);
                    ReceiveRewardButton.interactable = false;
                    Completed.SetActive(false);
                }
                else if(_rankPercentIndex > 0 && this._rankRewardPercents[this._rankPercentIndex - 1] > worldJobEventData["Percentile"].AsInt)
                {
                    ReceiveRewardButton.SetActive(true);
                    ReceiveRewardButton.interactable = false;
                    Completed.SetActive(false);
                }
                else if(worldJobEventData["RankReward"].Count == 0)
                {
                    ReceiveRewardButton.SetActive(false);
                    Completed.SetActive(true);
                }
                else
                {
                    ReceiveRewardButton.SetActive(true);
                    ReceiveRewardButton.interactable = true;
                    Completed.SetActive(false);
                }
                break;
        }

        // The effect uses activeSelf, so it ignores whether a parent is hidden.
        ReceiveRewardEffect.SetActive(ReceiveRewardButton.gameObject.activeSelf && ReceiveRewardButton.interactable == true);
    }
}
