/*
 * Drives the daily skirmish participation gauge. UpdateUI reads the used and current try counts
 * from the skirmish info JSON and picks the next goal from the keys of the
 * SkirmishDailyParticipationRewardInfo table. From these it sets the label, the fill and which
 * reward-box button is visible. Awake wires the disabled button to open the reward list popup.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SkirmishDailyTryRewardGauge : PopupBase
{
    public CustomText TitleText;
    public Text GaugeText;
    public Image GaugeImage;
    public Image MaxGaugeImage;
    public ExtendButton RewardBoxEnableButton;
    public ExtendButton RewardBoxDisableButton;

    public int tryCountGoal { get; private set; }
    public bool IsRewardEnable { get; private set; }

    void Awake()
    {
        RewardBoxDisableButton.onClick.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            var data = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
            data._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;

            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(
                "DailySkirmishTryRewardListPopup",
                "{SkirmishDailyTryRewardList}",
                null,
                data,
                true
            );
        });
    }

    public void UpdateUI(JSONNode jSkirmishInfoData)
    {
        var myJObject = JSONManager.GetSJObject("SkirmishDailyParticipationRewardInfo", "MyJSONs");

        int currentDailyUsedTryCount = jSkirmishInfoData["DailyUsedTryCount"].AsInt;
        int currentDailyTryCount = jSkirmishInfoData["DailyTryCount"].AsInt;

        List<string> dailyTryCountListKeys = myJObject.Keys.ToList();

        if (dailyTryCountListKeys.Count == 0)
            return;

        // Keys are taken in table order, so the last key is treated as the top goal; every key
        // must parse as an int or int.Parse throws.
        int maxTryCountGoal = int.Parse(dailyTryCountListKeys.Last());

        // find out next goal to show current processing
        tryCountGoal = maxTryCountGoal;
        // With keys 5, 10 and 20 and 7 used tries, the first key above 7 is 10, so tryCountGoal
        // becomes 10; with 20 or more used, no key qualifies and the goal stays at 20.
        for (int i = 0; i < dailyTryCountListKeys.Count; i++)
        {
            int tryCountGoalInList = int.Parse(dailyTryCountListKeys[i]);
            if (currentDailyUsedTryCount < tryCountGoalInList)
            {
                tryCountGoal = tryCountGoalInList;
                break;
            }
        }

        bool isAllReward = currentDailyUsedTryCount >= maxTryCountGoal;
        MaxGaugeImage.gameObject.SetActive(isAllReward);

        GaugeText.text = isAllReward ? "Max" : string.Format("{0}/{1}", currentDailyTryCount, tryCountGoal);
        // Mathf.Min caps the bar at full once the count passes the goal, so 12 tries against a
        // goal of 10 fills 1.0 rather than 1.2.
        GaugeImage.fillAmount = Mathf.Min((float)currentDailyTryCount / tryCountGoal, 1.0f);

        // The box is claimable only when the try count is above the used count, the current goal
        // is reached, and not every goal has been used up.
        IsRewardEnable = (currentDailyTryCount > currentDailyUsedTryCount
            && currentDailyTryCount >= tryCountGoal
            && !isAllReward);

        RewardBoxEnableButton.gameObject.SetActive(IsRewardEnable);
        RewardBoxDisableButton.gameObject.SetActive(!IsRewardEnable);
    }
}
