/*
 * Shows one single-threshold mission row of a day tab. Init reads the player's CurrentCount and
 * Rewarded values for the row's Index, fills description, progress, count text and reward icon,
 * and picks which of the shortcut button, receive button and completed mark to show. It returns
 * whether the row is rewarded so the panel can count flags.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType007_RewardItem : CustomLayoutItem
{
    public CustomText Desc;
    public Image Progress;
    public CustomText Count;
    public PropertyIcon RewardIcon;
    public ExtendButton ShortCutButton;
    public ExtendButton ReceiveRewardButton;
    public GameObject Completed;

    string _missionEventIndex;
    SimpleJSON.JSONNode _subTableInfo;

    protected override void Awake()
    {
        base.Awake();
        this.ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (QuestInfoButton.ProcessQuickMenuInfo(this._subTableInfo["QuickMenuIndex"]))
            {

            }
        });

        this.ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Sends the event index and row Index kept by Init; the response is not handled here.
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventType005_ReceiveReward_AsObservable(this._missionEventIndex, this._subTableInfo["Index"].Value).TakeUntilDestroy(this).Subscribe(__ => {

            });

        });
    }

    void OnEnable()
    {

    }

    public bool Init(string missionEventIndex, SimpleJSON.JSONNode subTableInfo, SimpleJSON.JSONNode missionEventInfo)
    {
        bool rewarded = true;

        this._missionEventIndex = missionEventIndex;
        this._subTableInfo = subTableInfo;

        string index = subTableInfo["Index"].Value;
        // Without an account entry the row shows 0 progress and counts as not rewarded.
        bool hasInfo = missionEventInfo.ContainsKey(index);

        int currentCount = hasInfo ? missionEventInfo[index]["CurrentCount"].AsInt : 0;
        rewarded = hasInfo && missionEventInfo[index]["Rewarded"].AsBool;
        int destCount = subTableInfo["Count"].AsInt;
        this.Desc.SetText(subTableInfo["Description"].Value);
        this.Progress.fillAmount = (float)currentCount / (float)destCount;
        this.Count.SetText("{0}/{1}", currentCount, destCount);
        this.RewardIcon.InitByRewardJSON(subTableInfo["Rewards"][0], MyEnum.RareEffectType.Default);
        // The shortcut shows only while the threshold is unmet and a QuickMenuIndex exists; the
        // receive button only once it is met and still unrewarded.
        this.ShortCutButton.SetActive(this._subTableInfo["QuickMenuIndex"].Count > 0 && currentCount < destCount);
        this.ReceiveRewardButton.SetActive(currentCount >= destCount && rewarded != true);
        this.Completed.SetActive(rewarded == true);
        return rewarded;
    }
}
