/*
 * Shows the completion reward for a mission event: a progress count out of a maximum, the reward
 * icon, and either a claim button or a completed marker, chosen by the account's CompleteRewarded
 * flag for that event. Init stores the counts that the click handler wired in Awake later
 * compares. When they match, a claim request goes to the network manager. Otherwise a locked
 * message is shown.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType006_CompleteRewardItem : MonoBehaviour
{
    public CustomText ProgressText;
    public PropertyIcon RewardIcon;
    public ExtendButton ReceiveRewardButton;
    public GameObject CanReceiveRewardEffect;
    public GameObject Completed;

    string _missionEventIndex;
    int _currentFlagCount;
    int _maxFlagCount;

    void Awake()
    {
        this.ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // The claim is sent only when the counts are exactly equal; any other pair of values
            // shows the locked message.
            if (this._currentFlagCount == this._maxFlagCount)
            {
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventType006_ReceiveCompleteReward_AsObservable(this._missionEventIndex).TakeUntilDestroy(this).Subscribe();
            }
            else
            {
                // The message key is the event index followed by CompleteRewardLocked, so index
                // "12" gives "12CompleteRewardLocked".
                MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage(string.Format("{0}CompleteRewardLocked", this._missionEventIndex));
            }
        });
    }

    void OnEnable()
    {

    }

    public void Init(string missionEventIndex, SimpleJSON.JSONNode rewardInfo, int totalFlagCount, int maxFlagCount)
    {
        this._missionEventIndex = missionEventIndex;
        // With no account data for this event, Init returns here and leaves the counts and all
        // display objects as they were.
        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.ContainsKey(missionEventIndex) == false) return;
        this._currentFlagCount = totalFlagCount;
        this._maxFlagCount = maxFlagCount;

        var missionEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[this._missionEventIndex];
        bool rewarded = missionEventData["CompleteRewarded"].AsBool;

        this.ProgressText.SetText("{0}/{1}", totalFlagCount, maxFlagCount);
        this.RewardIcon.InitByRewardJSON(rewardInfo, MyEnum.RareEffectType.Default);
        // The button and the Completed marker take opposite states, so exactly one of them is
        // visible.
        this.ReceiveRewardButton.SetActive(rewarded == false);
        this.Completed.SetActive(rewarded == true);
    }
}
