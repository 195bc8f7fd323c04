using System;
using System.Linq;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DailyTryRewardGauge : MonoBehaviour
{
    public CustomText TitleText;
    public CustomText GaugeText;
    public Image GaugeImage;
    public ExtendButton RewardBoxEnableButton;
    public ExtendButton RewardBoxDisableButton;

    public bool IsRewardEnable { get; private set; }

    private string _rewardTableName;

    public void Init(string title, string rewardTableName, string rewardListTitle, string receiveUri, MyEnum.TapjoyWhence whence, Action onReceived, Action onError)
    {
        _rewardTableName = rewardTableName;
        TitleText.SetText(title);

        RewardBoxDisableButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("DailySkirmishTryRewardListPopup", rewardListTitle, null, new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON), true));

        RewardBoxEnableButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(receiveUri, HTTPMethods.Post, whence)
                .Subscribe(data =>
                {
                    DialogManager.CreateCommonRewardPopup(title, string.Empty, data);
                    if (onReceived != null)
                        onReceived();
                }, e =>
                {
                    MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e);
                    if (onError != null)
                        onError();
                }));
    }

    public void UpdateUI(JSONNode jInfoData)
    {
        var goals = JSONManager.GetSJObject(_rewardTableName, "MyJSONs").Keys.Select(int.Parse).ToList();
        if (goals.Count == 0)
            return;

        int usedTryCount = jInfoData["DailyUsedTryCount"].AsInt;
        int tryCount = jInfoData["DailyTryCount"].AsInt;
        int maxGoal = goals.Last();
        int goal = goals.FirstOrDefault(g => usedTryCount < g);
        bool isAllReward = usedTryCount >= maxGoal;
        if (goal == 0)
            goal = maxGoal;

        GaugeText.text = isAllReward ? "Max" : string.Format("{0}/{1}", tryCount, goal);
        GaugeImage.fillAmount = Mathf.Min((float)tryCount / goal, 1f);

        IsRewardEnable = tryCount > usedTryCount && tryCount >= goal && !isAllReward;
        RewardBoxEnableButton.SetActive(IsRewardEnable);
        RewardBoxDisableButton.SetActive(!IsRewardEnable);
    }
}
