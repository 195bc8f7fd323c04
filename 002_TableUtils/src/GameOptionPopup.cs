using UniRx;
using UnityEngine;
using UnityEngine.UI;

// 게임 옵션 팝업: 푸시 알림, 야간 푸시 알림 켜기/끄기와 로컬 알림 설정 팝업.
public class GameOptionPopup : PopupBase
{
    public ExtendButton PushOnButton;
    public ExtendButton PushOffButton;
    public ExtendButton PushNightOnButton;
    public ExtendButton PushNightOffButton;
    public ExtendButton LocalNotificationSettingButton;

    protected override void Awake()
    {
        base.Awake();

        UpdateButtons();

        PushOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetStoveMemberPushInfo(true);
            UpdateButtons();
        });

        PushOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetStoveMemberPushInfo(false);
            UpdateButtons();
        });

        PushNightOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetStoveMemberPushNightInfo(true);
            UpdateButtons();
        });

        PushNightOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<MyAccountInfo>.Instance.SetStoveMemberPushNightInfo(false);
            UpdateButtons();
        });

        LocalNotificationSettingButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("LocalNotificationSettingPopup", "{LocalNotificationSettingPopup}");
        });
    }

    private void UpdateButtons()
    {
        bool isOn = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetStoveMemberPushInfo();
        PushOffButton.SetActive(isOn);
        PushOnButton.SetActive(!isOn);

        bool isNightOn = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetStoveMemberPushNightInfo();
        PushNightOffButton.SetActive(isNightOn);
        PushNightOnButton.SetActive(!isNightOn);
    }
}
