/*
 * Drives the panel for the Newbie2 quest event: day tabs built from the day-reward table, the
 * quest list and daily progress for the selected day, a total-completion reward, and a claim-all
 * button. The event state (Ready, Working, Ended, Complete) is stored as a string in MyAccountInfo
 * through SetState and GetState and decides which sub-panel UpdateUIByState shows. Awake wires
 * buttons for the object's lifetime, while OnEnable subscribes to QuestInfo and QuestProgressInfo
 * and redraws on each change. _currentDay is the shared selection that the list, progress and
 * claim-all checks all filter by, and WaitingForRewardPopup suppresses UpdateUIByState while the
 * completion reward popup is open.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ExtensionMethods;
using SimpleJSON;
using UniRx;

public class Newbie2QuestPanel : MonoBehaviourSingleton<Newbie2QuestPanel>
{
	[Serializable] public struct StartPanelContainer_    { public GameObject Container; public CustomText Description2; public ExtendButton StartButton;           }
	[Serializable] public struct EndPanelContainer_      { public GameObject Container; public ExtendButton EndButton;                                            }
	/// <summary>
	/// Groups the total-completion reward widgets: progress bar and text toward claiming, the
	/// receive button, and the rewarded marker.
	/// </summary>
	[Serializable] public struct CompleteRewardContainer_{ public PropertyIcon RewardIcon; public Image ProgressBar; public Text ProgressText; public ExtendButton ReceiveButton; public GameObject Rewarded; }

	public StartPanelContainer_      StartPanelContainer;
	public EndPanelContainer_        EndPanelContainer;
	public CompleteRewardContainer_  CompleteRewardContainer;
	public GameObject                QuestInfoButtonPrefab;
	public TabList                   TabList;
	public NewbieQuestProgressButton NewbieQuestProgressButton_;
	public Transform                 Newbie2QuestInfoButtonContainer;
	public CustomText                LeftTimeText;

	/// <summary>
	/// Raised when the completion reward is requested and lowered in the popup's close callback;
	/// while raised, UpdateUIByState returns without touching the panels.
	/// </summary>
	[HideInInspector] public bool     WaitingForRewardPopup;
	public ExtendButton               AllRewardButton;

	/// <summary>
	/// Recomputed every second by the timer in UpdateUIByState; RefreshTabLock and
	/// UpdateAllRewardButton use it to decide which days are locked.
	/// </summary>
	TimeSpan _leftTime;

	CommonPoolManager _questInfoButtonPoolManager = new CommonPoolManager();
	/// <summary>
	/// One-based day of the selected tab; set by OnClickTab and AutoSelectTabToReceiveReward and
	/// used to filter quests.
	/// </summary>
	int _currentDay = 1;
	/// <summary>
	/// Holds only the countdown timer, so clearing it before a new timer is created keeps repeated
	/// UpdateUIByState calls from running several timers at once.
	/// </summary>
	CompositeDisposable _disposable = new CompositeDisposable();

	/// <summary>
	/// These buttons use TakeUntilDestroy rather than TakeUntilDisable, so their handlers survive
	/// the panel being hidden and shown again.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		WaitingForRewardPopup = false;

		// 남은 시간을 구하기 위한..
		_leftTime = Util.GetNewbieQuestLeftTime(MyEnum.QuestType.Newbie2);

		// 시작하기 버튼
		StartPanelContainer.StartButton
			.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				// 서버에서 명시하지는 않고 작업은 클라이언트에서
				SetState(MyEnum.NewbieQuestState.Working);
				UpdateUIByState();
			});

		// 끝내기 버튼
		EndPanelContainer.EndButton
			.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ => 
			{
				// 이벤트 종료는 서버처리하지 않습니다.
				SetState(MyEnum.NewbieQuestState.Ended);
				MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
			});

		// 전체 완수 보상받기 버튼
		CompleteRewardContainer.ReceiveButton
			.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				// 보상을 받았으니 더이상 반복 호출되면 안된다.
				WaitingForRewardPopup = true;

				// The reward popup opens only when the request emits data; the state moves to
				// Complete only when that popup is closed.
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ReceiveNewbie2QuestCompleteReward_AsObservable()
					.Subscribe(data =>
					{
						Action closeCB = new Action(() =>
						{
							// 이벤트 종료는 서버처리하지 않습니다.
							SetState(MyEnum.NewbieQuestState.Complete);

							// 보상을 위한 팝업이 닫혔으니 다시 호출되도 된다.
							WaitingForRewardPopup = false;

							// 끝 패널을 보이게 하기 위해 UI 갱신 호출
							UpdateUIByState();						
						});
						DialogManager.CreateCommonRewardPopup("{Newbie2Quest_CompleteRewardTitle}", string.Empty, data, false, MyEnum.GetBySomeWhereType.Newbie2QuestRewards.ToString(), false, closeCB);
					});
			});

		// 보상 아이콘 설정
		JSONNode rewards = TableUtils.Tables.UserConfigInfo.GetJson("Newbie2QuestTotalCompleteRewards").AsArray;
		// Only the first configured completion reward is shown as the icon.
		CompleteRewardContainer.RewardIcon.InitByRewardJSON(rewards[0]);
	}

	/// <summary>
	/// Unity calls Start after the first OnEnable, so tabs exist only from here; the auto-selection
	/// that OnEnable already ran is repeated now that there are tabs to select.
	/// </summary>
	void Start()
	{
		// 탭 데이터
		int lastDay = TableUtils.Tables.Newbie2QuestDayRewardInfo.GetLastDay();
		// Each tab's event value is its day number as a string, which the refresh loops and
		// OnClickTab later read back with int.Parse; a last day of 0 creates no tabs.
		for (int i = 1; i <= lastDay; i++)
		{
			string dayTitle = CustomText.translateTextWithParams("{NewbieQuest_Day}", i);
			TabList.AddTabButtonData(
				new TabList.TabButtonData(dayTitle, i.ToString())
			);
		}
		TabList.Init();

		// 수령 버튼이 활성화 되어있는 가장 낮은 날짜의 탭을 자동 선택
		AutoSelectTabToReceiveReward();

		// 현재 상태에 맞춰 UI 갱신
		UpdateUIByState();
	}

	/// <summary>
	/// Both subscriptions end on disable and are rebuilt on each enable, so every time the panel is
	/// shown the list, progress, tab badges and claim-all button follow account data changes.
	/// </summary>
	void OnEnable()
	{
		AutoSelectTabToReceiveReward();

		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				UpdateQuestList();
				UpdateProgressInfo();
				RefreshTabAlarm();
				RefreshTabAllRewarded();
				UpdateAllRewardButton();
			}).AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo
			.TakeUntilDisable(this)
			.Subscribe(questProgressInfo =>
			{
				UpdateCompleteProgressInfo();
				UpdateUIByState();
				UpdateAllRewardButton();
			}).AddTo(this);

		// 전체 보상 받기 버튼
		AllRewardButton
			.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Nothing is refreshed here directly; any redraw after claiming has to come
				// through the QuestInfo or QuestProgressInfo subscriptions.
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ReceiveNewbie2QuestAllReward_AsObservable()
					.Subscribe();
			});

		MonoBehaviourSingleton<GuideManager>.Instance.OnWaitEvent("NewbieQuestOpen");
	}

	void OnDisable()
	{
		_disposable.Clear();
	}

	/// <summary>
	/// Shows the sub-panel for the stored state and restarts the countdown; it is also called by
	/// button handlers and by the QuestProgressInfo subscription.
	/// </summary>
	void UpdateUIByState()
	{
		// 보상 팝업이 떠서 비활성 된 상태에서 다시 호출되는 경우가 있습니다. (상태 체크 코루틴 등에 의해)
		// 이땐 아무 작업도 하지 않습니다.
		if (WaitingForRewardPopup)
			return;

		// 모든 패널 비활성
		StartPanelContainer.Container.SetActive(false);
		EndPanelContainer.Container.SetActive(false);

		switch (GetState())
		{
		case MyEnum.NewbieQuestState.Ready:
			// 이벤트 시작 전인 경우 문구 출력
			var lastDay = TableUtils.Tables.Newbie2QuestDayRewardInfo.GetLastDay();
			// The start description features the reward of the last day, taken as the first
			// element of that day's Rewards array.
			var jDayReward = TableUtils.Tables.Newbie2QuestDayRewardInfo.Get(lastDay);
			var jReward = jDayReward["Rewards"].AsArray[0];
			var rewardName = DynamicItemName.GetName(jReward["Type"].Value, jReward["Index"].Value);
			StartPanelContainer.Description2.SetText("{Newbie2Quest_StartDescription2}", 
				TableUtils.Tables.Newbie2QuestDayRewardInfo.GetLastDay(), rewardName);

			// 이벤트 시작 전 패널 보이기
			StartPanelContainer.Container.SetActive(true);
			break;

		case MyEnum.NewbieQuestState.Working:
		// Ended still shows progress: SetState(Ended) is followed by hiding the whole panel, so
		// the progress view remains until the state changes.
		case MyEnum.NewbieQuestState.Ended:
			// 이벤트가 시작됐거나 진행자가 OK 버튼을 누르지 않은 상태
			// 진행 상황 UI들 갱신
			UpdateProgressInfo();
			RefreshTabAlarm();
			RefreshTabAllRewarded();
			break;

		case MyEnum.NewbieQuestState.Complete:
			// 이벤트 완료 패널 보이기
			EndPanelContainer.Container.SetActive(true);
			break;
		}

		// 남은 시간 표시
		_disposable.Clear();
		// The countdown is started only once the server progress data carries StartedAt; otherwise
		// the left-time text is not updated here.
		var questProgressInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[MyEnum.QuestType.Newbie2.ToString()];
		if( questProgressInfo.ContainsKey("StartedAt") )
		{
			// StartWith makes the first tick run immediately, then every second; RefreshTabLock
			// runs before _leftTime is recomputed, so each tick locks tabs with the previous
			// tick's value (Awake's value on the first tick).
			Observable.Interval(TimeSpan.FromSeconds(1))
				.StartWith(-1)	// First call
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					RefreshTabLock();
					_leftTime = Util.GetNewbieQuestLeftTime(MyEnum.QuestType.Newbie2);
					var leftTimeString = TimeManager.GetLeftTimeInFormat(_leftTime);
					LeftTimeText.SetText(leftTimeString);
				})
				.AddTo(_disposable)
				.AddTo(this);
		}
	}

	/// <summary>
	/// Lights a tab's alarm when its day has either a claimable quest reward or a claimable daily
	/// progress reward.
	/// </summary>
	void RefreshTabAlarm()
	{
		for (int i = 0; i < TabList._tabButtonList.Count; ++i)
		{
			var tabButtonNewbieQuest = TabList._tabButtonList[i] as TabButtonNewbieQuest;
			var questType = (MyEnum.QuestType)Enum.Parse(typeof(MyEnum.QuestType), TabList._tabButtonData[i]._eventValue);
			var day = int.Parse(tabButtonNewbieQuest.EventValue);
			var canReceiveQuestRewardByDay         = Util.CanReceiveNewbieQuestRewardByDay(MyEnum.QuestType.Newbie2, day);
			var canReceiveQuestProgressRewardByDay = Util.CanReceiveNewbieQuestProgressRewardByDay(MyEnum.QuestType.Newbie2, day);
			tabButtonNewbieQuest.SetAlarm(canReceiveQuestRewardByDay || canReceiveQuestProgressRewardByDay );
		}
	}

	void RefreshTabAllRewarded()
	{
		for (int i = 0; i < TabList._tabButtonList.Count; ++i)
		{
			var tabButtonNewbieQuest = TabList._tabButtonList[i] as TabButtonNewbieQuest;
			var questType = (MyEnum.QuestType)Enum.Parse(typeof(MyEnum.QuestType), TabList._tabButtonData[i]._eventValue);
			var day = int.Parse(tabButtonNewbieQuest.EventValue);
			var isAllNewbieQuestRewarded = Util.IsAllNewbieQuestRewarded(MyEnum.QuestType.Newbie2, day);
			tabButtonNewbieQuest.SetAllRewarded(isAllNewbieQuestRewarded);
		}
	}

	/// <summary>
	/// When SetLock reports true for any tab, the alarms are recomputed once after the loop instead
	/// of per tab.
	/// </summary>
	void RefreshTabLock()
	{
		// 잠금이 풀리는 순간 알람 버튼이 활성화 해줘야 하는 경우를 체크하기 위한..
		var isShowAlarm = false;
		for (int i = 0; i < TabList._tabButtonList.Count; ++i)
		{
			var tabButtonNewbieQuest = TabList._tabButtonList[i] as TabButtonNewbieQuest;
			var day = int.Parse(tabButtonNewbieQuest.EventValue);
			var isNewbieQuestLock = Util.IsNewbieQuestLock(MyEnum.QuestType.Newbie2, _leftTime, day);
			if ( tabButtonNewbieQuest.SetLock(isNewbieQuestLock) )
				isShowAlarm = true;
		}
		if (isShowAlarm)
			RefreshTabAlarm();
	}

	/// <summary>
	/// Counts the table's quests for the selected day against the account entries for that day that
	/// are rewarded, e.g. 5 table quests on day 2 with 3 rewarded gives SetData(..., 2, 5, 3, ...).
	/// </summary>
	void UpdateProgressInfo()
	{
		var questInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value[MyEnum.QuestType.Newbie2.ToString()];
		int totalQuestCount = TableUtils.Tables.Newbie2QuestInfo.GetTable().Childs.Count(info => info["Day"].AsInt == _currentDay);
		int clearQuestCount = questInfo.Childs.Count(info => (info["Day"].AsInt == _currentDay && info["Rewarded"].AsBool == true));

		var questProgressInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[MyEnum.QuestType.Newbie2.ToString()];
		var isRewardedDailyReward = questProgressInfo["RewardedDays"].AsArray.Childs.Select(info => info.AsInt).Contains(_currentDay);

		NewbieQuestProgressButton_.SetData(MyEnum.QuestType.Newbie2, _currentDay, totalQuestCount, clearQuestCount, isRewardedDailyReward);
	}
	
	/// <summary>
	/// Example: a last day of 7 with 4 entries in RewardedDays shows 4/7 and a bar about 0.57 full;
	/// at 7 the bar hides and the receive button appears until CompleteRewarded is true. With a
	/// last day of 0, 0 &gt;= 0 skips the division.
	/// </summary>
	void UpdateCompleteProgressInfo()
	{
		var questInfo            = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value[MyEnum.QuestType.Newbie2.ToString()];
		int totalRewardedDays    = TableUtils.Tables.Newbie2QuestDayRewardInfo.GetLastDay();
		var questProgressInfo    = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestProgressInfo.Value[MyEnum.QuestType.Newbie2.ToString()];
		int currentRewardedDays  = questProgressInfo["RewardedDays"].Count;
		var isEnableCompleteButton = currentRewardedDays >= totalRewardedDays;

		if (isEnableCompleteButton == false)
		{
			// 전체 보상을 받을 정도로 달성하지 못한 경우 달성 정도 표시
			CompleteRewardContainer.ProgressBar.fillAmount = (float)currentRewardedDays / (float)totalRewardedDays;
			CompleteRewardContainer.ProgressText.text = currentRewardedDays.ToString() + "/" + totalRewardedDays.ToString();
		}

		// 전체 보상을 받을 수준이 되거나 이미 받았다면 다음에 도달할 골을 보여줄 필요가 없다.
		var isRewarded = questProgressInfo["CompleteRewarded"].AsBool;
		CompleteRewardContainer.ProgressBar.gameObject.SetActive(isEnableCompleteButton == false && isRewarded == false);

		// 전체 보상을 받을 수준에 도달하면 버튼 활성
		CompleteRewardContainer.ReceiveButton.gameObject.SetActive(isEnableCompleteButton == true && isRewarded == false);

		// 보상이 수령 되었을 때의 처리
		CompleteRewardContainer.Rewarded.SetActive(isRewarded);
	}

	/// <summary>
	/// Ordering puts claimable quests first, then unclaimed before claimed because false sorts
	/// before true, then by Index compared as strings, so "10" sorts before "2".
	/// </summary>
	void UpdateQuestList()
	{
		string key = MyEnum.QuestType.Newbie2.ToString();

		// 구현이 덜되서 Local 에 정보가 없거나 해서 돌리지 못하는 때 방어 코드
		if (MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value.ContainsKey(key) == false)
			return;

		var questCsvInfos = JSONManager.GetSJObject(key + "QuestInfo");

		var questInfoList = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value[key].Childs
			.Where(info => info["Day"].AsInt == _currentDay)
			.OrderByDescending(questInfo => Util.CanReceiveQuestReward(questInfo, questCsvInfos))
			.ThenBy(questInfo => questInfo["Rewarded"].AsBool)
			.ThenBy(jData => jData["Index"].Value)
			.ToList();

		// All pooled buttons are released first and then reused, so the container ends with
		// exactly one button per quest in the list.
		_questInfoButtonPoolManager.ReleaseAll(Newbie2QuestInfoButtonContainer);
		for (int i = 0; i < questInfoList.Count; ++i)
		{
			var questInfo = questInfoList[i];

			var button = _questInfoButtonPoolManager
							.GetOrInstantiate(QuestInfoButtonPrefab)
							.GetComponent<QuestInfoButton>();
			button.transform.SetSiblingIndex(i);
			button.transform.SetParent(Newbie2QuestInfoButtonContainer);
			// Reparenting can leave a scale from the previous parent, so it is reset to one.
			button.transform.localScale = Vector3.one;
			button.SetData(MyEnum.QuestType.Newbie2, questCsvInfos, questInfo);
		}
	}

	/// <summary>
	/// 전체 보상받기 버튼 활성화 체크
	/// 일부러 여기서 따로 구현했음. 일단 급하기도 하고 잘못 건들면 사고 날 수도 있음.
	/// </summary>
	void UpdateAllRewardButton()
	{
		// 버튼 활성화 여부
		var enableAllRewardButton = false;

		// 구현이 덜되서 Local 에 정보가 없거나 해서 돌리지 못하는 때 방어 코드
		string key = MyEnum.QuestType.Newbie2.ToString();
		// Without account data for this quest type the button is disabled rather than left in its
		// previous state.
		if (MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value.ContainsKey(key) == false)
		{
			AllRewardButton.interactable = false;
			return;
		}

		var questCsvInfos = JSONManager.GetSJObject(key + "QuestInfo");
		var questInfos = MonoBehaviourSingleton<MyAccountInfo>.Instance.QuestInfo.Value[key].Childs
			.Where(info => info["Day"].AsInt <= _currentDay)
			.OrderByDescending(questInfo => Util.CanReceiveQuestReward(questInfo, questCsvInfos))
			.ThenBy(questInfo => questInfo["Rewarded"].AsBool)
			.ThenBy(jData => jData["Index"].Value)
			.ToList();

		for (int i = 0; i < questInfos.Count; ++i)
		{
			var questInfo = questInfos[i];
			// The day and goal count come from the table row found by the entry's Index, not from
			// the account entry.
			var questMasterInfo = questCsvInfos[questInfo["Index"].Value];
			var day = questMasterInfo["Day"].AsInt;

			// 받지 않은 보상
			var isRewarded = questInfo["Rewarded"].AsBool;
			if (isRewarded == true)
				continue;

			// 잠겨있음
			var bIsLockQuest = Util.IsNewbieQuestLock(MyEnum.QuestType.Newbie2, _leftTime, day);
			if (bIsLockQuest == true)
				continue;

			// 아직 보상 받을 정도는 아님
			var destCount = questMasterInfo["Count"].AsInt;
			var currentCount = questInfo["CurrentCount"].AsInt;
			if (currentCount < destCount)
				continue;

			// 여기 도달했다는 건 보상 받기 가능한 퀘스트가 있다는 것
			enableAllRewardButton = true;
			break;
		}

		AllRewardButton.interactable = enableAllRewardButton;
	}

	/// <summary>
	/// Switching tabs redraws only the list and daily progress, then moves the list container back
	/// to its origin so the new list starts from the top.
	/// </summary>
	public void OnClickTab(string eventValue)
	{
		_currentDay = int.Parse(eventValue);
		UpdateQuestList();
		UpdateProgressInfo();
		Newbie2QuestInfoButtonContainer.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Daily results also refresh Weekly data and Weekly results also refresh Monthly; other quest
	/// types, Newbie2 included, request no refresh.
	/// </summary>
	public void ShowResult(MyEnum.QuestType questType, string questIndex, JSONNode jData)
	{
		Action statusRefresh = new Action(()=>
		{
			switch (questType)
			{
			case MyEnum.QuestType.Daily:
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Daily).Subscribe();
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Weekly).Subscribe();
				break;
			case MyEnum.QuestType.Weekly:
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Weekly).Subscribe();
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Monthly).Subscribe();
				break;
			case MyEnum.QuestType.Monthly:
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Monthly).Subscribe();
				break;
			case MyEnum.QuestType.Achievement:
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UpdateQuestInfo_AsObservable(MyEnum.QuestType.Achievement).Subscribe();
				break;
			}
		});
		statusRefresh();

		// Enum.Parse throws ArgumentException if GetBySomeWhereType has no member named after the
		// quest type plus QuestRewards.
		var by = (MyEnum.GetBySomeWhereType)Enum.Parse(typeof(MyEnum.GetBySomeWhereType), questType.ToString() + "QuestRewards");
		DialogManager.CreateCommonRewardPopup("{QuestRewardTitle_" + questType.ToString() + "}", string.Empty, jData, false, by.ToString(), false);
	}

	/// <summary>
	/// Selects the first day with anything claimable, e.g. nothing on days 1 and 2 but a claim on
	/// day 3 gives index 2; with no claims it falls back to index 0, day 1.
	/// </summary>
	void AutoSelectTabToReceiveReward()
	{
		int selectIndex = 0;
		int lastDay = TableUtils.Tables.Newbie2QuestDayRewardInfo.GetLastDay();
		for (int i = 1; i <= lastDay; i++)
		{
			var canReceiveQuestRewardByDay         = Util.CanReceiveNewbieQuestRewardByDay(MyEnum.QuestType.Newbie2, i);
			var canReceiveQuestProgressRewardByDay = Util.CanReceiveNewbieQuestProgressRewardByDay(MyEnum.QuestType.Newbie2, i);
			if (canReceiveQuestRewardByDay || canReceiveQuestProgressRewardByDay)
			{
				selectIndex = i - 1;
				break;
			}
		}
		// _currentDay is only updated when the tab list accepts the selection, such as when the
		// tabs have not been built yet, leaving the previous day in place.
		if (TabList.SelectTabButtonWithClickEvent(selectIndex))
		{
			string tabButtonEventValue = TabList.GetTabButtonEventValue(selectIndex);
			_currentDay = int.Parse(tabButtonEventValue);
		}
	}

	void SetState(MyEnum.NewbieQuestState state)
	{
		// The state exists only in account-side storage; the server is not told about Working,
		// Ended or Complete.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Newbie2QuestState", state.ToString());
	}

	MyEnum.NewbieQuestState GetState()
	{
		// Missing state defaults to Ready; a stored string that is not a NewbieQuestState member
		// makes Enum.Parse throw.
		var state = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Newbie2QuestState", MyEnum.NewbieQuestState.Ready.ToString());
		return (MyEnum.NewbieQuestState)Enum.Parse(typeof(MyEnum.NewbieQuestState), state);
	}
}
