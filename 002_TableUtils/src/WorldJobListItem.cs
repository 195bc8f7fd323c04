/*
 * Shows one job of a world job event as a list row: progress against the target, success and
 * failure rewards, an optional bonus reward, and buttons that change with the event's state. Awake
 * wires the shortcut, reward and bonus buttons once. Their handlers read the event index and job
 * row that Init stores, so Init must run before they are useful. Init resets the counters and
 * fills both reward icon sets. It then reads the account's event data. If that data is missing it
 * returns early, leaving the rest of the row as it was. Otherwise it finds this job's progress and
 * contribution and sets which markers, buttons and effects are visible for the current state.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WorldJobListItem : CustomLayoutItem
{
	[Serializable]
	public struct LoopProgress
	{
		public GameObject Container;
		public GameObject Incompletion;
	}

	public LoopProgress[] LoopProgresses;
    public CustomText Name;
    public GameObject ResultSuccess;
    public GameObject ResultFail;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon[] RewardWhenSucceededIcons;
    public PropertyIcon[] RewardWhenFailedIcons;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject ReceiveRewardEffect;
    public GameObject Completed;

    [Serializable]
    public struct BonusRewardContainer_
    {
        public PropertyIcon[] RewardIcons;
        public ExtendButton ReceiveRewardButton;
        public GameObject ReceiveRewardEffect;
        public GameObject Completed;
    }

    public BonusRewardContainer_ BonusRewardContainer;

    private string _worldJobEventIndex;
    private JSONNode _worldJobInfo;

    private int _currentCount;
    /// <summary>
    /// The player's count for this job from account data. It drives the progress bar, the success
    /// check and whether the bonus can be claimed.
    /// </summary>
    private int _currentProgressCount;
    /// <summary>
    /// The job's MaxCount, used as the target that progress is compared against.
    /// </summary>
    private int _currentRequestCount;
    private int _currentAccumulateRequestCount;
    private int _maxCountOfWorldJobInfo;
    private int _changeRewardCount;

    // Component 스크립트가 붙어있는 오브젝트가 활성화 상태일 때 불린다.
    protected override void Awake()
    {
        // Buttons are wired once per object, while Init may run many times. Each handler reads the
        // fields at click time.
        base.Awake();

        ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Clicks before Init has stored a job row are ignored. Otherwise they open the job's
            // quick menu.
            if (_worldJobInfo == null)
            {
                return;
            }

            QuestInfoButton.ProcessQuickMenuInfo(_worldJobInfo["QuickMenuIndex"]);
        });

        ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Sends the reward claim for this event and job. The result is subscribed only so the
            // request runs, and it is cut off if the item is destroyed.
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.WorldJobEvent_ReceiveReward_AsObservable(_worldJobEventIndex, _worldJobInfo["Index"].Value).TakeUntilDestroy(this).Subscribe();
        });

        BonusRewardContainer.ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.WorldJobEvent_ReceiveBonusReward_AsObservable(_worldJobEventIndex, _worldJobInfo["Index"].Value).TakeUntilDestroy(this).Subscribe();
        });
    }

    private void OnEnable()
    {

    }

	public void Init(string worldJobEventIndex, JSONNode jWorldJobInfo)
    {
		_worldJobEventIndex = worldJobEventIndex;
        _worldJobInfo = jWorldJobInfo;
        _currentCount = 0;
        _currentProgressCount = 0;
        _currentRequestCount = 0;
        _currentAccumulateRequestCount = 0;
        _maxCountOfWorldJobInfo = 0;
        _changeRewardCount = 0; ;

        // Fills each icon from the job's reward list for that outcome. Icons beyond the list's
        // length are hidden.
        Action<PropertyIcon[], bool> act = (rewardIcons, successOrNot) =>
        {
            for (int i = 0; i < rewardIcons.Length; ++i)
            {
                JSONNode jReward = GetRewardInfo(successOrNot, i);
                if (jReward == null)
                {
                    rewardIcons[i].SetActive(false);
                }
                else
                {
                    rewardIcons[i].InitByRewardJSON(jReward);
                }
            }
        };

        act(RewardWhenSucceededIcons, true);
        act(RewardWhenFailedIcons, false);

        JSONNode jWorldJobEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.WorldJobEventDatas.Value[worldJobEventIndex];
        if (jWorldJobEventData == null || jWorldJobEventData.Count == 0)
        {
            return;
        }

        JSONNode jWorldJobEventData_WithRequestIndex =
            MonoBehaviourSingleton<MyAccountInfo>.Instance.GetWorldJobEventDataByWorldJobInfoIndex(_worldJobInfo["Index"].Value);

        // Zero when the account has no entry for this job, or when the entry has no Count.
        _currentProgressCount = jWorldJobEventData_WithRequestIndex == null
            || jWorldJobEventData_WithRequestIndex.ContainsKey("Count") == false
            ? 0 : jWorldJobEventData_WithRequestIndex["Count"].AsInt;

        _changeRewardCount = _worldJobInfo["ChangeRewardCount"].AsInt;

        _currentRequestCount = jWorldJobInfo["MaxCount"].AsInt;
        _currentAccumulateRequestCount = _currentRequestCount;

        int myBonusCount = 0;
        // Picks the player's contribution entry for this job by index. The first match's Count
        // goes into the name format, and it is 0 when there is no match.
        List<JSONNode> bonusContributes = jWorldJobEventData["Contributes"].AsArray.GetAsList().Where(info => info["Index"].Value == jWorldJobInfo["Index"].Value).ToList();
        if (bonusContributes.Count != 0)
        {
            myBonusCount = bonusContributes[0]["Count"].AsInt;
        }

        Name.SetText(jWorldJobInfo["Name"].Value, myBonusCount);

        if (Progress != null)
        {
            // The fill shows the part still to do. For 3 of 10 it is 1 - 0.3 = 0.7, and it is 0
            // once progress reaches the target. A target of 0 also gives 0, because 0 >= 0 skips
            // the division.
            Progress.fillAmount = 1 - (_currentProgressCount >= _currentRequestCount ? 1 : (float)_currentProgressCount / (float)_currentRequestCount);
        }

        if (Count != null)
        {
            // Shown as "progress/target", for example "3/10".
            Count.SetText(string.Format("{0}/{1}", _currentProgressCount, _currentRequestCount));
        }

        for (int i = 0; i < BonusRewardContainer.RewardIcons.Length; ++i)
        {
            // Icons past the end of BonusRewards are hidden, and the rest are shown and filled in
            // order.
            if (i >= jWorldJobInfo["BonusRewards"].Count)
            {
                BonusRewardContainer.RewardIcons[i].SetActive(false);
            }
            else
            {
                BonusRewardContainer.RewardIcons[i].SetActive(true);
                BonusRewardContainer.RewardIcons[i].InitByRewardJSON(jWorldJobInfo["BonusRewards"][i]);

            }
        }

        // A matching BonusRewardeds entry means the bonus was already claimed.
        List<JSONNode> bonusRewardeds = jWorldJobEventData["BonusRewardeds"].AsArray.GetAsList().Where(info => info["Index"].Value == jWorldJobInfo["Index"].Value).ToList();

        if (bonusRewardeds.Count != 0)
        {
            BonusRewardContainer.ReceiveRewardButton.SetActive(false);
            BonusRewardContainer.Completed.SetActive(true);
        }
        else
        {
            BonusRewardContainer.ReceiveRewardButton.SetActive(true);
            BonusRewardContainer.Completed.SetActive(false);

            // The bonus can be claimed once progress reaches BonusCount. For example, with a
            // BonusCount of 5 it opens at 5 but not at 4.
            if (_currentProgressCount >= jWorldJobInfo["BonusCount"].AsInt)
            {
                BonusRewardContainer.ReceiveRewardButton.interactable = true;
            }
            else
            {
                BonusRewardContainer.ReceiveRewardButton.interactable = false;
            }
        }

        // The glow shows only when the bonus button is both visible and clickable.
        BonusRewardContainer.ReceiveRewardEffect.SetActive(BonusRewardContainer.ReceiveRewardButton.gameObject.activeSelf &&
            BonusRewardContainer.ReceiveRewardButton.interactable);


        switch ((MyEnum.WorldJobEventState)Enum.Parse(typeof(MyEnum.WorldJobEventState), jWorldJobEventData["State"].Value))
        {
            case MyEnum.WorldJobEventState.Ready:
                ResultSuccess.SetActive(false);
                ResultFail.SetActive(false);
                // In Ready a job with quick menu entries shows the shortcut. A job without them
                // shows a disabled receive button in its place.
                ShortCutButton.SetActive(_worldJobInfo["QuickMenuIndex"].Count > 0);
                ReceiveRewardButton.SetActive(_worldJobInfo["QuickMenuIndex"].Count == 0);
                ReceiveRewardButton.interactable = false;

                Completed.SetActive(false);
                break;
            case MyEnum.WorldJobEventState.Calculating:
                // Success is marked only when the target is met. Otherwise both result markers
                // keep their earlier state.
                if (_currentProgressCount >= _currentRequestCount)
                {
                    ResultSuccess.SetActive(true);
                    ResultFail.SetActive(false);
                }
                
                ShortCutButton.SetActive(false);
                ReceiveRewardButton.SetActive(true);
                ReceiveRewardButton.interactable = false;

                Completed.SetActive(false);
                break;
            case MyEnum.WorldJobEventState.Complete:
                ShortCutButton.SetActive(false);

                if (_currentProgressCount >= _currentRequestCount)
                {
                    ResultSuccess.SetActive(true);
                    ResultFail.SetActive(false);
                }
                else
                {
                    ResultSuccess.SetActive(false);
                    ResultFail.SetActive(true);
                }

                // The receive button and the completed marker depend on the event-wide Rewards
                // list, not on this job alone.
                ReceiveRewardButton.SetActive(jWorldJobEventData["Rewards"].Count > 0);
                ReceiveRewardButton.interactable = true;

                Completed.SetActive(jWorldJobEventData["Rewards"].Count == 0);
                break;
        }

        ReceiveRewardEffect.SetActive(ReceiveRewardButton.gameObject.activeSelf && ReceiveRewardButton.interactable);
    }

    private JSONNode GetRewardInfo(bool successOrNot, int iconIdx)
    {
        // Builds "RewardsWhenSucceeded" or "RewardsWhenFailed", and returns null when the index is
        // past the end of that list.
        string key = "RewardsWhen" + (successOrNot ? "Succeeded" : "Failed");

        if (_worldJobInfo[key].Count > iconIdx)
        {
            return _worldJobInfo[key][iconIdx];
        }

        return null;
    }
}
