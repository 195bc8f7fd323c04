/*
 * Lets the player set the conditions for a run of repeated campaign games and then starts it.
 * MyAwake wires the slider, buttons and toggles once, and MyApplyData seeds the target reward and
 * reward toggle from outside data. TargetRewardInfo is the shared state: both MyApplyData and the
 * change-reward popup callback write it, and one subscriber redraws the reward icon and count.
 * When the start button is pressed, the current control values are copied into a condition stored
 * on MyAccountInfo, and then the game-ready panel's own start button is fired.
 */
using SimpleJSON;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class ContinuousGameConditionPanel : MonoBehaviour
{
    /// <summary>
    /// Serialized group of the reward-condition widgets, so they can be assigned together in the
    /// inspector.
    /// </summary>
    [Serializable]
    public struct WhenGetRewardContainer_
    {
        public Transform Container;
        public PropertyIcon RewardIcon_;
        public CustomText RewardCount;
        public ExtendButton ChangeTargetRewardButton;
    }

    public Slider TargetPlayCountSlider;
    public ExtendButton MinusButton;
    public ExtendButton PlusButton;
    public ExtendButton MaxButton;
    public CustomText TargetPlayCount;

    public Toggle WhenDefeatToggle;
    public Toggle WhenMaxLevelToggle;
    public Toggle WhenGetRewardToggle;
    public WhenGetRewardContainer_ WhenGetRewardContainer;

    public ReactiveProperty<TableUtils.Reward> TargetRewardInfo = new ReactiveProperty<TableUtils.Reward>();
    // 시작
    public ExtendButton GameStartButton;

    /// <summary>
    /// Expects _data[0] to be a TableUtils.Reward or null and _data[1] to be a bool; any other
    /// types make the casts throw.
    /// </summary>
    public void MyApplyData(object[] _data)
    {
        TableUtils.Reward reward = (TableUtils.Reward)_data[0];
        if (reward != null)
        {
            // Takes the largest PropertyCount among RandomBoxPropertyInfo rows with the same type
            // and index; at least one row must match, or indexing the empty list throws.
            int rewardCount =
                TableUtils.Tables.RandomBoxPropertyInfo.GetTable().Childs
                .Where(p => p["PropertyType"].Value == reward.Type && p["PropertyIndex"].Value == reward.Index)
                .OrderByDescending(p => p["PropertyCount"].AsInt)
                .ToList()[0]["PropertyCount"].AsInt;
            // The target is that best count times the repeat limit, e.g. 5 per box with
            // CampaignRepeatMaxCount 10 gives a target of 50.
            TargetRewardInfo.SetValueAndForceNotify(new TableUtils.Reward(reward.Type, reward.Index, rewardCount * TableUtils.Tables.UserConfigInfo.GetInt("CampaignRepeatMaxCount")));
        }
        bool whenGetReward = (bool)_data[1];
        WhenGetRewardToggle.isOn = whenGetReward;
    }

    public void MyAwake()
    {
        // The play count ranges from 1 to the repeat limit and starts at the limit.
        TargetPlayCountSlider.minValue = 1;
        TargetPlayCountSlider.maxValue = TableUtils.Tables.UserConfigInfo.GetInt("CampaignRepeatMaxCount");
        TargetPlayCountSlider.value = TargetPlayCountSlider.maxValue;

        TargetPlayCountSlider.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(value =>
        {
            // Shows the count against the limit, e.g. "3/10".
            TargetPlayCount.SetText(string.Format("{0}/{1}", (int)value, (int)TargetPlayCountSlider.maxValue));
        });
        MinusButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            TargetPlayCountSlider.value = System.Math.Max(0, TargetPlayCountSlider.value - 1);
        });
        // Hold-to-repeat: once the button is pressed, per-frame ticks arrive 300 ms late and step
        // the slider down until the pointer is released; RepeatUntilDestroy then resubscribes to
        // wait for the next press.
        MinusButton.UpdateAsObservable().SkipUntil(MinusButton.OnPointerDownAsObservable()).Delay(TimeSpan.FromMilliseconds(300))
            .TakeUntil(MinusButton.OnPointerUpAsObservable()).RepeatUntilDestroy(this).Subscribe(_ =>
            {
                TargetPlayCountSlider.value = System.Math.Max(0, TargetPlayCountSlider.value - 1);
            });
        PlusButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            TargetPlayCountSlider.value = System.Math.Min(TargetPlayCountSlider.maxValue, TargetPlayCountSlider.value + 1);
        });
        PlusButton.UpdateAsObservable().SkipUntil(PlusButton.OnPointerDownAsObservable()).Delay(TimeSpan.FromMilliseconds(300))
            .TakeUntil(PlusButton.OnPointerUpAsObservable()).RepeatUntilDestroy(this).Subscribe(_ =>
            {
                TargetPlayCountSlider.value = System.Math.Min(TargetPlayCountSlider.maxValue, TargetPlayCountSlider.value + 1);
            });
        MaxButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            TargetPlayCountSlider.value = TargetPlayCountSlider.maxValue;
        });

        WhenDefeatToggle.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(_ => { });
        WhenMaxLevelToggle.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(_ => { });
        WhenGetRewardToggle.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(isOn =>
        {
            // The reward picker is shown only while the reward condition is on.
            WhenGetRewardContainer.Container.SetActive(isOn);
        });
        WhenGetRewardContainer.ChangeTargetRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            Action<TableUtils.Reward> callBack = reward =>
            {
                // Forced notify makes the icon redraw even when the same reward is picked again.
                TargetRewardInfo.SetValueAndForceNotify(reward);
            };

            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("ChangeTargetRewardPopup", "{ChangeTargetReward_Title}", new object[] { TargetRewardInfo.Value, callBack });
        });
        TargetRewardInfo.TakeUntilDestroy(this).Subscribe(reward =>
        {
            // A null reward leaves the previous icon and count in place.
            if (reward == null)
            {
                return;
            }
            WhenGetRewardContainer.RewardIcon_.InitByReward(reward);
            WhenGetRewardContainer.RewardCount.SetText(string.Format("x {0}", reward.Count));
        });

        // ThrottleFirst drops further clicks for one second after the first, so a run is not
        // started twice.
        GameStartButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromMilliseconds(1000)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            MyAccountInfo.CampaignContinuousGameInfoCondition condition;
            condition.MaxPlayCount = (int)TargetPlayCountSlider.value;
            condition.MaxLevel = WhenMaxLevelToggle.isOn;
            condition.Defeat = WhenDefeatToggle.isOn;
            // The reward condition counts only when it is toggled on and a target reward has been
            // set; otherwise an empty JSON object is stored.
            condition.GetReward = WhenGetRewardToggle.isOn && TargetRewardInfo.Value != null;
            condition.RewardInfo = new JSONClass();
            if (condition.GetReward == false)
            {
                condition.RewardInfo = new JSONClass();
            }
            else
            {
                condition.RewardInfo = TargetRewardInfo.Value.ToRewardJson();
            }

            // Counters are reset for the new run, with play count 1 standing for the game about to
            // start.
            MonoBehaviourSingleton<MyAccountInfo>.Instance.CurrentCampaignContinuousGamePlayCount = 1;
            MonoBehaviourSingleton<MyAccountInfo>.Instance.CurrentCampaignContinuousGameRewardCount = 0;
            MonoBehaviourSingleton<MyAccountInfo>.Instance.CurrentCampaignContinuousGameConditionInfo = condition;

            // The game is launched through the ready panel's start button, so its normal start
            // handling runs after the condition is stored.
            MonoBehaviourSingleton<GameReadyPanel>.Instance.GameStartButton_.GetComponent<ExtendButton>().onClick.Invoke();
        });
    }

    public void MyOnEnable()
    {
    }
}
