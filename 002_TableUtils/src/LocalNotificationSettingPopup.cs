/*
 * Lets the player switch four kinds of local notification on and off. Each choice is stored as a
 * boolean in MyAccountInfo under a prefixed key. Awake draws the saved state and wires each On/Off
 * button to write its flag and redraw, and the close button hides the current panel. When the
 * popup is destroyed, the notification manager refreshes all notifications so the saved choices
 * take effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LocalNotificationSettingPopup : PopupBase
{
	/// <summary>
	/// Keys are this prefix plus the enum member name, so Jungle is stored as
	/// "LocalNotification_Jungle".
	/// </summary>
	private const string _playerPrefsPrefix = "LocalNotification_";

	public ExtendButton JungleOnButton;
	public ExtendButton JungleOffButton;
	public ExtendButton StaminaOnButton;
	public ExtendButton StaminaOffButton;
	public ExtendButton SummonOnButton;
	public ExtendButton SummonOffButton;
	public ExtendButton TimeRewardOnButton;
	public ExtendButton TimeRewardOffButton;
	public ExtendButton CloseButton;

	protected override void Awake()
	{
		base.Awake();

		// The buttons are drawn from the stored flags before any click handler exists, so the
		// popup opens showing the saved state.
		UpdateButtons();

		// TakeUntilDestroy ends each subscription when this component is destroyed, so no handler
		// runs on a dead popup.
		JungleOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Jungle, true);
			UpdateButtons();
		});

		JungleOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Jungle, false);
			UpdateButtons();
		});

		StaminaOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Stamina, true);
			UpdateButtons();
		});

		StaminaOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Stamina, false);
			UpdateButtons();
		});

		SummonOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Summon, true);
			UpdateButtons();
		});

		SummonOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.Summon, false);
			UpdateButtons();
		});

		TimeRewardOnButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.TimeReward, true);
			UpdateButtons();
		});

		TimeRewardOffButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			SetBool(MyEnum.LocalNotificationType.TimeReward, false);
			UpdateButtons();
		});

		CloseButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// Closing only hides the panel; the notification refresh happens in OnDestroy, not
			// here.
			MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
		});
	}

	void OnDestroy()
	{
		MonoBehaviourSingleton<UTNotificationsManager>.Instance.RefreshAllNotifications();
	}

	private void UpdateButtons()
	{
		var v = true;

		// A stored true shows only the Off button, and false or a missing key shows only the On
		// button, so each pair acts as one toggle.
		var isOff = GetBool(MyEnum.LocalNotificationType.Jungle) == v;
		JungleOffButton.SetActive(isOff);
		JungleOnButton.SetActive(!isOff);

		isOff = GetBool(MyEnum.LocalNotificationType.Stamina) == v;
		StaminaOffButton.SetActive(isOff);
		StaminaOnButton.SetActive(!isOff);

		isOff = GetBool(MyEnum.LocalNotificationType.Summon) == v;
		SummonOffButton.SetActive(isOff);
		SummonOnButton.SetActive(!isOff);

		isOff = GetBool(MyEnum.LocalNotificationType.TimeReward) == v;
		TimeRewardOffButton.SetActive(isOff);
		TimeRewardOnButton.SetActive(!isOff);
	}

	public static void SetBool(MyEnum.LocalNotificationType type, bool active)
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.SetBool(_playerPrefsPrefix + type, active);
	}
	public static bool GetBool(MyEnum.LocalNotificationType type)
	{
		// A key that was never set reads as false.
		return MonoBehaviourSingleton<MyAccountInfo>.Instance.GetBool(_playerPrefsPrefix + type, false);
	}
	public static bool HasKey(MyEnum.LocalNotificationType type)
	{
		return MonoBehaviourSingleton<MyAccountInfo>.Instance.HasKey(_playerPrefsPrefix + type);
	}
	public static void DeleteKey(MyEnum.LocalNotificationType type)
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.DeleteKey(_playerPrefsPrefix + type);
	}
}
