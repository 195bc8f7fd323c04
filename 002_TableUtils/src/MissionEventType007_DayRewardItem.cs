/*
 * Shows one day's reward in a mission event, staying hidden until Init fills it. Init turns
 * completed and total counts into a label and a bar. It looks up that day's reward in a per-event
 * table and shows the claim button, the ongoing marker or the rewarded marker. The click
 * subscription made in OnEnable sends a claim request for the stored event index and day.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType007_DayRewardItem : MonoBehaviour
{
    public GameObject Container;
    public PropertyIcon RewardIcon;
    public ExtendButton ReceiveRewardButton;
    public GameObject Ongoing;
    public GameObject Rewarded;
    public Image ProgressBar;
    public Text ProgressText;

    string _missionEventIndex;
    string _rewardType;
    int _day;

    void OnEnable()
    {
        // The row is hidden on every enable, so it stays hidden unless Init runs and finds account
        // data.
        this.Container.SetActive(false);
        // The subscription ends on disable, so enabling again does not stack a second click
        // handler.
        this.ReceiveRewardButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventType007_ReceiveDayReward_AsObservable(_missionEventIndex, _day).TakeUntilDestroy(this).Subscribe();
        }).AddTo(this);
    }

    public void Init(string missionEventIndex, int day, int totalCount, int completeCount, bool rewarded)
    {
        this._missionEventIndex = missionEventIndex;
        if (MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.ContainsKey(missionEventIndex) == false) return;
        this.Container.SetActive(true);
        this._day = day;
        // With 3 of 5 the label reads "3/5" and the bar is 0.6 full. With 5 or 7 of 5 it reads
        // "Max" and the bar is full. A total of 0 counts as max, so that division never runs.
        bool isMax = completeCount >= totalCount;
        this.ProgressText.text = isMax ? "Max" : string.Format("{0}/{1}", completeCount, totalCount);
        this.ProgressBar.fillAmount = isMax ? 1.0f : Mathf.Min((float)completeCount / (float)totalCount, 1.0f);

        // The table name is built from the event index, so "7" gives MissionEvent7DayRewardInfo,
        // and each row is keyed by the day as text.
        SimpleJSON.JSONNode rewardInfo = JSONManager.GetSJObject(string.Format("MissionEvent{0}DayRewardInfo", missionEventIndex))[this._day.ToString()];
        var rewardList = Util.CollectReward(rewardInfo, "Rewards");
        this.RewardIcon.InitByRewardJSON(rewardList[0], MyEnum.RareEffectType.Default);
        _rewardType = rewardList[0]["Type"].Value;

        // The button needs the target reached and the reward unclaimed. Ongoing shows while
        // unclaimed and short of the target. Rewarded shows once claimed.
        this.ReceiveRewardButton.SetActive(isMax == true && rewarded == false);
        this.Ongoing.SetActive(isMax == false && rewarded == false);
        this.Rewarded.SetActive(rewarded == true);
    }
}
