/*
 * Sets up a popup where the player picks how many campaign clear tickets to use, then starts the
 * run. All of the slider and button wiring happens once in Awake. The subscriptions stay active
 * until the popup is destroyed.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class ContinuousCampaignClearTicketConditionPopup : PopupBase
{
    public Slider TargetPlayCountSlider;
    public ExtendButton MinusButton;
    public ExtendButton PlusButton;
    public ExtendButton MaxButton;
    public CustomText TargetPlayCountText;
    // 시작
    public ExtendButton GameStartButton;

    protected override void ApplyData()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        // The slider range is read from the inventory only at Awake, so it does not change later
        // while the popup stays alive.
        TargetPlayCountSlider.minValue = 1;

        // 전투 이어보기 초기값. 보유 소탕권보다 높으면 안 됨.
        var campaignTicket = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetInventoryProductByIndex("ClearTicket", "CampaignTicket");
        // An inventory entry without an Id is treated as no tickets, which gives a max of 0.
        if (campaignTicket.ContainsKey("Id"))
        {
            TargetPlayCountSlider.maxValue = campaignTicket["Count"].AsFloat;
        }
        else
        {
            TargetPlayCountSlider.maxValue = 0;
        }

        // The slider starts at the full ticket count, for example 7 tickets gives 7/7.
        TargetPlayCountSlider.value = TargetPlayCountSlider.maxValue;

        TargetPlayCountSlider.OnValueChangedAsObservable().TakeUntilDestroy(this).Subscribe(value =>
        {
            TargetPlayCountText.SetText(string.Format("{0}/{1}", (int)value, (int)TargetPlayCountSlider.maxValue));
        });
        MinusButton.OnPointerAcceleratePressAsObservable().TakeUntilDestroy(this).Subscribe(isPress =>
        {
            if (isPress == true)
            {
                // Each press emission with true steps the value down by one; the slider's own
                // range also bounds the result.
                TargetPlayCountSlider.value = System.Math.Max(0, TargetPlayCountSlider.value - 1);
            }
        });
        PlusButton.OnPointerAcceleratePressAsObservable().TakeUntilDestroy(this).Subscribe(isPress =>
        {
            if (isPress == true)
            {
                // Clamped to the ticket count, so the value cannot exceed the owned tickets.
                TargetPlayCountSlider.value = System.Math.Min(TargetPlayCountSlider.maxValue, TargetPlayCountSlider.value + 1);
            }
        });
        MaxButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            TargetPlayCountSlider.value = TargetPlayCountSlider.maxValue;
        });

        GameStartButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // The current panel is hidden before the run starts, and the slider value is truncated
            // to an int.
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
            MonoBehaviourSingleton<GameReadyPanel>.Instance.OnClickClearTicketStart((int)TargetPlayCountSlider.value);
        });
    }
}
