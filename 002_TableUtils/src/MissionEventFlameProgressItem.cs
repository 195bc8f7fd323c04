/*
 * Shows progress toward the flame event's complete reward and handles claiming it. Init, called by
 * the flame panel, stores the current and maximum flag counts and sets the text, icon and button
 * state. The click handler set up in Awake compares those stored counts to choose between sending
 * the claim request and showing a locked message.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class MissionEventFlameProgressItem : MonoBehaviour
{
    public CustomText ProgressText;
    public PropertyIcon RewardIcon;
    public ExtendButton ReceiveRewardButton;
    public GameObject CanReceiveRewardEffect;
    public GameObject Completed;
    private int _currentFlagCount;
    private int _maxFlagCount;

    private void Awake()
    {
        ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
                {
                    // The claim goes through only when every possible flag is earned: 8 of 8 sends
                    // the request, 7 of 8 shows the locked dialog.
                    if (_currentFlagCount == _maxFlagCount)
                    {
                        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.MissionEventFlame_ReceiveCompleteReward_AsObservable().TakeUntilDestroy(this).Subscribe();
                    }
                    else
                    {
                        MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("FlameCompleteRewardLocked");
                    }
                });
    }

    private void OnEnable()
    {
    }

    public void Init(JSONNode rewardInfo, int totalFlagCount, int maxFlagCount)
    {
        // Without a Flame entry in the account data nothing is updated, and the stored counts keep
        // their earlier values.
        if (!MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value.ContainsKey(MyEnum.MissionEventType.Flame.ToString()))
        {
            return;
        }

        _currentFlagCount = totalFlagCount;
        _maxFlagCount = maxFlagCount;

        var missionEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[MyEnum.MissionEventType.Flame.ToString()];
        var completeRewarded = missionEventInfo["CompleteRewarded"].AsBool;

        ProgressText.SetText("{0}/{1}", totalFlagCount, maxFlagCount);
        RewardIcon.InitByRewardJSON(rewardInfo, MyEnum.RareEffectType.Default);
        // CompleteRewarded switches between the claim button and the completed marker, so exactly
        // one of them is shown.
        ReceiveRewardButton.SetActive(completeRewarded == false);
        Completed.SetActive(completeRewarded);
    }
}
