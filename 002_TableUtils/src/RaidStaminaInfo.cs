/*
 * Shows raid stamina as current over limit and, while stamina is under the limit, a refill
 * countdown that ticks each second. Changes to stamina or refill time on MyAccountInfo redraw
 * both, and the daily charge count decides whether the plus button can be pressed. The countdown
 * format, with or without hours, is chosen once in Awake from the configured refill interval.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UniRx;

public class RaidStaminaInfo : MonoBehaviour
{
    public Text StaminaText;
    public GameObject StaminaRefiilTimeContainer;
    public Text StaminaRefiilTimeText;

    public ExtendButton PlusButton;

    private int _staminaRefillLimit;

    private Action<TimeSpan> UpdateStaminaRefiilTimeText;

    void Awake()
    {
        _staminaRefillLimit = TableUtils.Tables.UserConfigInfo.GetInt("RaidStaminaRefillLimit");
        var staminaRefillSeconds = TableUtils.Tables.UserConfigInfo.GetInt("RaidStaminaRefillSeconds");
        // When the refill interval exceeds ConstVar.HourSeconds the countdown reads
        // hours:minutes:seconds, otherwise minutes:seconds.
        if (staminaRefillSeconds > ConstVar.HourSeconds)
        {
            UpdateStaminaRefiilTimeText = (remainTime) =>
            {
                StaminaRefiilTimeText.text = string.Format("{0}:{1}:{2}", remainTime.Hours.ToString("00"), remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
            };
        }
        else
        {
            UpdateStaminaRefiilTimeText = (remainTime) =>
            {
                StaminaRefiilTimeText.text = string.Format("{0}:{1}", remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
            };
        }
    }

    void OnEnable()
    {
        // Clears any countdown still running, so only one is active after the refresh below.
        StopAllCoroutines();

        MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStamina
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateStaminaText();
                UpdateStaminaRefillTime();
            })
            .AddTo(this);

        MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStaminaRefillTime
            .Skip(1)
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                UpdateStaminaText();
                UpdateStaminaRefillTime();
            })
            .AddTo(this);

        MonoBehaviourSingleton<MyAccountInfo>.Instance.DailyChargedRaidStaminaCount
            .TakeUntilDisable(this)
            .Subscribe(dailyChargedRaidStaminaCount =>
            {
                // Checks remaining charges for the next charge number: with 2 charges made today
                // it asks about charge 3, and only a positive result enables the plus button.
                var remainCount = TableUtils.Tables.DailyResetInfo.GetRemainDailyResetCountByMagicGem(
                        (dailyChargedRaidStaminaCount + 1),
                        "MagicGemCostWhenRaidStaminaCharge");

                PlusButton.interactable = (remainCount > 0);
            })
            .AddTo(this);

        UpdateStaminaText();
        UpdateStaminaRefillTime();
    }

    public void OnClick()
    {
        // show StaminaCharge popup
        Util.ShowRaidStaminaRefillPopup(MonoBehaviourSingleton<MyAccountInfo>.Instance.DailyChargedRaidStaminaCount.Value);
    }

    void UpdateStaminaText()
    {
        StaminaText.text = string.Format("{0}<color=#A7A29CFF>/{1}</color>", MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStamina.Value, _staminaRefillLimit);
    }

    void UpdateStaminaRefillTime()
    {
        StopAllCoroutines();

        // At or above the limit the countdown is hidden and no coroutine runs; 5/5 hides it, 4/5
        // shows it.
        var isActive = (MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStamina.Value < _staminaRefillLimit);
        StaminaRefiilTimeContainer.gameObject.SetActive(isActive);
        if (isActive)
        {
            StartCoroutine(Coroutine_UpdateStaminaRefillTime());
        }
    }

    IEnumerator Coroutine_UpdateStaminaRefillTime()
    {
        while (true)
        {
            var remainTime = TimeManager.GetLeftServerTimeFromLocalTimeTo(MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStaminaRefillTime.Value);
            var isZeroUnder = (remainTime <= TimeSpan.Zero);
            // Once the refill moment has passed the text holds zero and a refill check is sent,
            // repeated each second until a stamina or refill-time change restarts the coroutine.
            if (isZeroUnder)
            {
                remainTime = TimeSpan.Zero;
                MonoBehaviourSingleton<HTTPNetworkManager>.Instance.CheckRefill_AsObservable(MyEnum.CurrencyType.RaidStamina).Subscribe();
            }
            UpdateStaminaRefiilTimeText(remainTime);

            yield return new WaitForSeconds(1.0f);
        }
    }
}
