/*
 * A navigation-menu tooltip that links its buttons to popups or panels and keeps red alarm badges
 * in step with account state. Each time the tooltip is enabled, OnEnable subscribes to button
 * clicks and to reactive account values on the MyAccountInfo singleton. Every one of those
 * subscriptions ends on disable through TakeUntilDisable, so running OnEnable again does not stack
 * handlers. Most button handlers open a panel, have other panels removed through the ShowPanel
 * callback, and then close this tooltip through TooltipManager. A one-second timer refreshes the
 * two newbie quest countdowns, and a one-shot timer at the next server midnight decides whether
 * those quest buttons stay visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using SimpleJSON;

public class TooltipNavigationMenu : TooltipParent
{
	/// <summary>
	/// Countdown labels for the two newbie quest types, rewritten on every tick of the timer built
	/// in OnEnable.
	/// </summary>
	public CustomText NewbieQuestEndTimeText;
	public CustomText Newbie2QuestEndTimeText;
	/// <summary>
	/// Red badge objects, switched with SetActive whenever the notice or reward condition they
	/// stand for is rechecked.
	/// </summary>
	public GameObject NewbieQuestAlarm;
	public GameObject Newbie2QuestAlarm;
	public GameObject ChallengeQuestAlarm;
	public GameObject UserLevelRewardAlarm;
	/// <summary>
	/// Shown while the HeroReborn unlock condition is not met, and rechecked on every
	/// CampaignProgress change.
	/// </summary>
	public GameObject RebornButtonLock;
	public GameObject HeroCollectionSetRewardAlarm;
	public GameObject CollectionRewardAlarm;
	public GameObject NewHeroNoticeAlarm;
	public GameObject CombinationSystemAlarm;

	/// <summary>
	/// Buttons whose clicks are subscribed in OnEnable; some of them are also shown or hidden there
	/// by unlock or notice conditions.
	/// </summary>
	public ExtendButton ValueRegisterButton;
	public ExtendButton GameOptionButton;
	public ExtendButton NewbieQuestButton;
	public ExtendButton Newbie2QuestButton;
	public ExtendButton ChallengeQuestButton;
	public ExtendButton UserLevelRewardButton;
	public ExtendButton RebornButton;
	public ExtendButton HeroCollectionSetButton;
	public ExtendButton CollectionButton;
	public ExtendButton CostumeShopButton;
	public ExtendButton CombinationSystemButton;

	void Awake()
	{

	}

	/// <summary>
	/// Returns false, which keeps the tooltip open, when the press falls inside this tooltip's own
	/// rectangle, and true otherwise.
	/// </summary>
	public override bool CanDestroy(Vector2 pressPosition)
	{
		// The touch is converted to UI coordinates so that it can be compared with the corners
		// taken from the RectTransform below.
		pressPosition = SystemSetting.ConvertTouchPositionToUIPosition(pressPosition);

		Func<GameObject, bool> objInTouch = (go) => {
			RectTransform rectTM = go.GetComponent<RectTransform>();
			Vector2 topLeft = rectTM.GetPositionFromTopLeft();
			// The bottom-right corner is the top-left corner plus the scaled size, with y
			// decreasing downward; for example, top-left (100, 500), width 200, height 300 and
			// scale 1 give (300, 200).
			Vector2 rightBottom = new Vector2(topLeft.x + rectTM.GetWidth() * rectTM.localScale.x, topLeft.y - rectTM.GetHeight() * rectTM.localScale.y);
			// The bounds test includes its edges; with the corners above, a press at (150, 400) is
			// inside, and a press at (150, 150) fails the lower y bound.
			if (pressPosition.x >= topLeft.x && pressPosition.x <= rightBottom.x && pressPosition.y <= topLeft.y && pressPosition.y >= rightBottom.y)
				return true;
			return false;
		};

		if (objInTouch(gameObject))
			return false;
		
		return true;
	}

	void OnEnable()
	{
		GameOptionButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GameOptionPopup", "{GameOptionTitle}", null, null, true);
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		UserLevelRewardButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			string title = "{MasterLevelAchievementReward}";
			var popupCreateData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
			popupCreateData._closeType = MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
			MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("UserLevelRewardListPopup", title, null, popupCreateData, true);
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);
		
		RebornButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			// When the unlock check fails, the click opens no panel and leaves the tooltip open.
			bool unlock = MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("HeroReborn", true);
			if (unlock)
			{
				// The callback passed to ShowPanel removes the panels other than Reborn; the panel
				// handlers below follow the same pattern for their own panel type.
				MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Reborn, () => {
					MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.Reborn);
				});
				MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
			}
		}).AddTo(this);

		CombinationSystemButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe( _ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.CombinationSystem, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.CombinationSystem);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		CostumeShopButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.CostumeShop, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.CostumeShop);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		ChallengeQuestButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.ChallengeQuest, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.ChallengeQuest);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		CollectionButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Collection, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.Collection);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		HeroCollectionSetButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.HeroCollectionSet, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.HeroCollectionSet);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		NewbieQuestButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.NewbieQuest, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.NewbieQuest);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		Newbie2QuestButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Newbie2Quest, () => {
				MonoBehaviourSingleton<PanelLayerManager>.Instance.RemoveSpecificPanels_Except(MyEnum.PanelType.Newbie2Quest);
			});
			MonoBehaviourSingleton<TooltipManager>.Instance.RemoveTooltip(this);
		}).AddTo(this);

		// The Newbie badge depends on both QuestInfo and QuestProgressInfo, so the same check is
		// subscribed to each stream, and a change in either one recomputes the badge from both
		// reward checks.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.TakeUntilDisable(this).Subscribe(_ => {
			bool canReceiveQuestReward = Util.CanReceiveQuestReward(MyEnum.QuestType.Newbie);
			bool canReceiveQuestProgressReward = Util.CanReceiveQuestProgressReward(MyEnum.QuestType.Newbie);
			NewbieQuestAlarm.SetActive(canReceiveQuestReward || canReceiveQuestProgressReward);
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.TakeUntilDisable(this).Subscribe(_ => {
			bool canReceiveQuestReward = Util.CanReceiveQuestReward(MyEnum.QuestType.Newbie);
			bool canReceiveQuestProgressReward = Util.CanReceiveQuestProgressReward(MyEnum.QuestType.Newbie);
			NewbieQuestAlarm.SetActive(canReceiveQuestReward || canReceiveQuestProgressReward);
		}).AddTo(this);

		// The same pair of subscriptions is repeated for Newbie2, with its own badge.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.TakeUntilDisable(this).Subscribe(_ => {
			bool canReceiveQuestReward = Util.CanReceiveQuestReward(MyEnum.QuestType.Newbie2);
			bool canReceiveQuestProgressReward = Util.CanReceiveQuestProgressReward(MyEnum.QuestType.Newbie2);
			Newbie2QuestAlarm.SetActive(canReceiveQuestReward || canReceiveQuestProgressReward);
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.TakeUntilDisable(this).Subscribe(_ => {
			bool canReceiveQuestReward = Util.CanReceiveQuestReward(MyEnum.QuestType.Newbie2);
			bool canReceiveQuestProgressReward = Util.CanReceiveQuestProgressReward(MyEnum.QuestType.Newbie2);
			Newbie2QuestAlarm.SetActive(canReceiveQuestReward || canReceiveQuestProgressReward);
		}).AddTo(this);

		// A change in the hero collection can affect both the collection reward badge and the set
		// reward badge, so both are recomputed.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroCollectionDictionary.TakeUntilDisable(this).Subscribe(infos => {
			CollectionRewardAlarm.SetActive(Util.CheckNoticeCondition(MyEnum.NoticeConditionType.HeroCollectionRewardReady));
			HeroCollectionSetRewardAlarm.SetActive(Util.CheckNoticeCondition(MyEnum.NoticeConditionType.HeroCollectionSetRewardReady));
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.NewHeroNoticed.TakeUntilDisable(this).Subscribe(info => {
			NewHeroNoticeAlarm.SetActive(Util.CheckNoticeCondition(MyEnum.NoticeConditionType.HeroCollectionNewHeroNoticed));
		});

		MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroCollectionSetDictionary.TakeUntilDisable(this).Subscribe(infos => {
			HeroCollectionSetRewardAlarm.SetActive(Util.CheckNoticeCondition(MyEnum.NoticeConditionType.HeroCollectionSetRewardReady));
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.CampaignProgress.TakeUntilDisable(this).Subscribe(_ => {
			bool unlock = MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("HeroReborn", false);
			RebornButtonLock.SetActive(!unlock);
		}).AddTo(this);
		
		// Changes to UsedLevel and to Level both feed the user-level reward badge through
		// UpdateUserLevelRewardAlarm.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.UsedLevel.TakeUntilDisable(this).Subscribe(_ => {
			UpdateUserLevelRewardAlarm();
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.Level.TakeUntilDisable(this).Subscribe(masterLevel => {
			UpdateUserLevelRewardAlarm();
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.ChallengeQuestDatas.Changed.TakeUntilDisable(this).Subscribe(_ =>
		{
			UpdateChallengeQuestAlarm();
		}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryPieces.TakeUntilDisable(this).Subscribe(_ => {
			UpdateCombinationSystemAlarm();
		}).AddTo(this);

		// Builds the countdown for one quest type; prevLeftTime is captured on each call, so
		// Newbie and Newbie2 each keep their own previous value.
		Action<MyEnum.QuestType, ExtendButton, CustomText, GameObject> addQuestTimerUpdateCallback = ( questType,  newbieQuestButton, newbieQuestEndTimeText,  newbieQuestAlarm) => 
		{
			TimeSpan prevLeftTime = Util.GetNewbieQuestLeftTime(questType);
			// StartWith(-1) gives one immediate tick, so the label is filled at once instead of
			// after the first one-second Interval.
			ObservableExtensions.Subscribe(
				Observable.StartWith(Observable.Interval(TimeSpan.FromSeconds(1)), -1).TakeUntilDisable(this), 
				_ =>
				{
					// Ticks that arrive while the button is inactive in the hierarchy are skipped,
					// and prevLeftTime does not advance during them.
					if (newbieQuestButton.gameObject.activeInHierarchy == true)
					{
						var questInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[questType.ToString()];
						TimeSpan leftTimeSpan = Util.GetNewbieQuestLeftTime( questType);
						string leftTimeText = TimeManager.GetLeftTimeInFormat(leftTimeSpan, false);
						newbieQuestEndTimeText.SetText(leftTimeText);

						// The reward badge is recomputed only when the whole-day count changes;
						// for example, going from 2 days 0:00:01 to 1 day 23:59:59 triggers it,
						// while other ticks only update the label.
						if (prevLeftTime.Days != leftTimeSpan.Days)
						{
							bool canReceiveQuestReward = Util.CanReceiveQuestReward(questType);
							bool canReceiveQuestProgressReward = Util.CanReceiveQuestProgressReward(questType);
							newbieQuestAlarm.SetActive(canReceiveQuestReward || canReceiveQuestProgressReward);
						}
						
						prevLeftTime = leftTimeSpan;
					}
				}).AddTo(this);
		};

		addQuestTimerUpdateCallback(MyEnum.QuestType.Newbie, NewbieQuestButton, NewbieQuestEndTimeText, NewbieQuestAlarm);
		addQuestTimerUpdateCallback(MyEnum.QuestType.Newbie2, Newbie2QuestButton, Newbie2QuestEndTimeText, Newbie2QuestAlarm);

		// Shows the quest button while time remains, and hides it once the time left reaches zero
		// or goes below it.
		Action<MyEnum.QuestType, ExtendButton> midnightCallback = (questType, newbieQuestButton) => {
			TimeSpan leftTimeSpan = Util.GetNewbieQuestLeftTime( questType);
			if (leftTimeSpan.TotalSeconds <= 0)
				newbieQuestButton.SetActive(false);
			else
				newbieQuestButton.SetActive(true);
		};

		// The next midnight on the server clock is found by adding a day and truncating to
		// 00:00:00; at 22:30 that leaves 5400 seconds until the timer fires.
		DateTime serverNow = TimeManager.GetServerNow();
		DateTime nextMidnight = serverNow.AddDays(1);
		nextMidnight = new DateTime(nextMidnight.Year, nextMidnight.Month, nextMidnight.Day, 0, 0, 0);
		var diffSecondFromNowToNextMidnight = (nextMidnight - serverNow).TotalSeconds;

		// Observable.Timer fires once, so a later midnight is only handled again after the next
		// OnEnable.
		Observable.Timer(TimeSpan.FromSeconds(diffSecondFromNowToNextMidnight)).TakeUntilDisable(this).Subscribe(_ => {
			midnightCallback(MyEnum.QuestType.Newbie, NewbieQuestButton);
			midnightCallback(MyEnum.QuestType.Newbie2, Newbie2QuestButton);
		}).AddTo(this);
		
		// Also applied immediately, so the button visibility is correct on enable without waiting
		// for midnight.
		midnightCallback(MyEnum.QuestType.Newbie, NewbieQuestButton);
		midnightCallback(MyEnum.QuestType.Newbie2, Newbie2QuestButton);

		// These unlock checks run once per enable, so the two buttons do not react to unlocks that
		// happen while the tooltip stays enabled.
		CombinationSystemButton.SetActive(MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("Combination", false));
		ChallengeQuestButton.SetActive(MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("ChallengeQuest", false));

		// The ValueRegister button and its AlarmRed child are shown only while this notice
		// condition holds.
		if (Util.CheckNoticeCondition(MyEnum.NoticeConditionType.RegisterStoveMember))
		{
			ValueRegisterButton.SetActive(true);
			ValueRegisterButton.transform.GetFirstChildByName("AlarmRed").SetActive(true);
		}
		else
		{
			ValueRegisterButton.SetActive(false);
		}

		ValueRegisterButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe( _ => {
			// Each click starts a new registration request, and the account_type under
			// register_info in the response is passed to Util.ChangeAccountType.
			MonoBehaviourSingleton<StoveHandler>.Instance.ValueRegister_AsObservable().TakeUntilDisable(this).Subscribe(jResult => {
				int accountType = jResult["register_info"]["account_type"].AsInt;
				var success = Util.ChangeAccountType(accountType);
				// On success the button is hidden and, if the info bar panel exists, its
				// navigation-menu badge is refreshed.
				if (success)
				{
					ValueRegisterButton.SetActive(false);
					if (MonoBehaviourSingleton<UserInfoBarPanel>.IsCreated())
						MonoBehaviourSingleton<UserInfoBarPanel>.Instance.UpdateNavigationMenuRedAlerm();
				}
			}).AddTo(this);
		}).AddTo(this);

	}

	/// <summary>
	/// Each Update*Alarm helper maps one notice condition onto one badge.
	/// </summary>
	void UpdateUserLevelRewardAlarm()
	{
		var combination = Util.CheckNoticeCondition(MyEnum.NoticeConditionType.UserLevelRewardReady);
		UserLevelRewardAlarm.SetActive(combination);
	}

	void UpdateChallengeQuestAlarm()
	{
		var challengeQuest = Util.CheckNoticeCondition(MyEnum.NoticeConditionType.ChallengeQuest);
		ChallengeQuestAlarm.SetActive(challengeQuest);
	}

	void UpdateCombinationSystemAlarm()
	{
		var combination = Util.CheckNoticeCondition(MyEnum.NoticeConditionType.CombinationSystemReady);
		CombinationSystemAlarm.SetActive(combination);
	}
}
