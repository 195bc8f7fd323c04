/*
 * Builds the summon temple screen from the summon temple table, grouped by temple type. UpdateTab
 * makes one tab per group whose first row passes the "Use" flag, the unlock condition and, for
 * event tabs, a live time event. UpdateSummonButtonList then fills summon buttons for the selected
 * tab, two table rows per list item. Refreshes come from the account's SummonTemple stream, panel
 * focus, tab clicks and OnEnableAfter_ByPanelLayerManager, which rebuilds the tabs and opens the
 * first tab with a red alarm. UpdateSummonButtonList sets _mileageType, which the later mileage
 * UpdateUI calls read, so it runs first in each refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class SummonTemplePanel : MonoBehaviourSingleton<SummonTemplePanel>
{
	public GreetingScript				GreetingScript;
	public SummonTempleMileageReward	SummonTempleMileageReward_;
	public TabList						TabList;
	public TileList						SummonButtonGroupTileList;
	public SummonButtonGroupListItemTimeEvent SummonButtonGroupListItemTimeEvent;
	public Sprite TabSprite_PremiumTemple;
	public Sprite TabSprite_HeroTemple;
	public Sprite TabSprite_GearTemple;
	public GameObject 			SummonTempleMileageMultiplyContainer;
	public CustomText			SummonTempleMileageMultiplyText;
	public GameObject 			SummonTempleMileageMultiplyLeftTimeContainer;
	public CustomText			SummonTempleMileageMultiplyLeftTimeText;
	public GameObject 			SummonTempleMileageRewardMultiplyContainer;
	public CustomText			SummonTempleMileageRewardMultiplyText;
	public GameObject 			SummonTempleMileageRewardMultiplyLeftTimeContainer;
	public CustomText			SummonTempleMileageRewardMultiplyLeftTimeText;

	public ExtendButton ShowProbabilityInfoPopupButton;

	/// <summary>
	/// Keyed by SummonTempleType names, which must match the table's group keys; a group with no
	/// entry gets a null tab sprite.
	/// </summary>
	private Dictionary<string, Sprite> _tabSprites;
	/// <summary>
	/// Group keys of event tabs whose time event is active; rebuilt by each UpdateTab and used to
	/// switch on each tab button's UIFx.
	/// </summary>
	private List<string> _tabEventValuesOnTimeEvent = new List<string>();
	/// <summary>
	/// Set from the selected group's first row; passed to the mileage reward UI and used as the
	/// CustomParams flag name when filtering multiplier events.
	/// </summary>
	private MyEnum.MileageRewardType _mileageType;

	protected override void Awake()
	{
		base.Awake();

		_tabSprites = new Dictionary<string, Sprite>();
		_tabSprites.Add(MyEnum.SummonTempleType.PremiumTemple.ToString(), TabSprite_PremiumTemple);
		_tabSprites.Add(MyEnum.SummonTempleType.HeroTemple.ToString(), TabSprite_HeroTemple);
		_tabSprites.Add(MyEnum.SummonTempleType.GearTemple.ToString(), TabSprite_GearTemple);

		// Unity runs Awake before OnEnable, so the tabs exist before OnEnable's OnClickTab reads
		// the selected tab.
		UpdateTab();
	}

	private void UpdateTab()
	{
		TabList.ClearTabButton();
		TabList.ClearTabButtonData();
		_tabEventValuesOnTimeEvent.Clear();

		// Only the first row of each group decides whether and how its tab appears, so each group
		// needs at least one row.
		foreach (KeyValuePair<string, List<JSONNode> > kv in TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType)
		{
			var main = kv.Value[0];

			if (main["Use"].AsBool == false)
			{
				continue;
			}

			var type = main["Type"].Value;

			// Check MenuManager
			if (MenuConfigManager.Instance.CheckUnlockCondition("SummonTemple_" + type) == false)
			{
				continue;
			}

			var tabEventValue = main["TabGuileTag"].Value;

			// UseTimeEventForNewTab
			var timeEvent = main["UseTimeEventForNewTab"].AsBool;
			// An event tab is created only when the first matching SummonTemple time event is
			// AlwaysActive or TimeLimitedActive; its key is recorded so the tab's effect is turned
			// on.
			if (timeEvent == true)
			{
				var tmpSummonEvents = MyAccountInfo.Instance.GetTimeEventsBy (MyEnum.TimeEventWhat.SummonTemple ,
					true , 
					item => item.TimeEventData["CustomParams"]["SummonTempleType"].Value == type);

				if(tmpSummonEvents.Count == 0)
				{
					// 따로 이벤트가 없다면, 여기서 Tab 생성을 스킵한다.
					continue;
				}
				else
				{
					var tmpSummonEvent = tmpSummonEvents[0];

					if (tmpSummonEvent.TimeEventStateType == MyEnum.TimeEventStateType.AlwaysActive ||
						tmpSummonEvent.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
					{
						// 이벤트가 있다면, 이벤트 버튼에 넣어준다.
						_tabEventValuesOnTimeEvent.Add(kv.Key);
					}
					else
					{
						// 이벤트 시간이 지난것이라면, 탭을 생성하지 않는다.
						continue;
					}
				}
			}

			Sprite tabSprite = null;
			if ( _tabSprites.ContainsKey(kv.Key))
			{
				tabSprite = _tabSprites[kv.Key];
			}

			// The group key becomes the tab's event value, which every other method uses to look
			// the group up again; TabGuileTag is passed as the last argument.
			TabList.AddTabButtonData(new TabList.TabButtonData(Util.FormatTranslationString("SummonTemple_Tab_" + kv.Key), kv.Key, tabSprite, tabEventValue));
		}

		// Opens on the first tab; UpdateTabRedAlarm(true) may switch to another afterwards.
		TabList._initClickIndex = 0;
		TabList.Init();

		// Tab 추가 된 이후에 이 작업을 해주자.
		for (var i = 0; i < TabList.GetTabButtonCount(); i++)
		{
			// The cast expects TabList to create TabButtonSummonTemple buttons.
			var tabButton = (TabButtonSummonTemple) TabList.GetTabButton(i);
			if (_tabEventValuesOnTimeEvent.Contains(tabButton.EventValue) == true)
			{
				tabButton.UIFx.SetActive(true);
			}
			else
			{
				tabButton.UIFx.SetActive(false);
			}
		}
	}

	private void UpdateTabRedAlarm(bool isOpenTab)
	{
		// Stays 999 when no tab has an alarm, and is passed on unchanged when a tab is opened.
		var firstRedAlarmIndex = 999;
		var sumonTempleInfosGroupingByType = TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType;

		for (var i = 0; i < TabList.GetTabButtonCount(); i++)
		{
			var tabButton = TabList.GetTabButton(i);
			var eventValue = tabButton.EventValue;

			// 만약 테이블에 없으면 Continue
			if (sumonTempleInfosGroupingByType.ContainsKey(eventValue) == false)
			{
				continue;
			}

			var hasRedAlarm = false;
			var templeDatas = sumonTempleInfosGroupingByType[eventValue];
			// A tab shows its alarm when any row has a free summon in the Enable state or a held
			// ticket (a non-empty string), and the scan stops at the first such row. Example: if
			// tabs 1 and 2 both qualify, firstRedAlarmIndex ends at 1.
			foreach (var summonTempleInfo in templeDatas)
			{
				string freeText = string.Empty;
				var leftTime = TimeSpan.Zero;
				var state = MyAccountInfo.GetFreeSummonState(summonTempleInfo, out freeText, out leftTime);
				if (state == MyEnum.FreeSummonState.Enable)
				{
					hasRedAlarm = true;
				}
				else
				{
					// 무료 뽑기가 불가능한 상황이라면 티켓을 보유하는지도 확인
					if(string.IsNullOrEmpty(MyAccountInfo.Instance.HaveSummonTicket_BySummonTempleInfo(summonTempleInfo)) == false)
					{
						hasRedAlarm = true;
					}
				}

				// 최소의 인덱스를 뽑아놓는다.
				// 알람이 있는 경우에만
				if (hasRedAlarm)
				{
					firstRedAlarmIndex = Mathf.Min(firstRedAlarmIndex, i);
					break;
				}
			}

			tabButton.RedAlarmImage.SetActive(hasRedAlarm);
		}

		if (isOpenTab == true)
		{
			TabList.SelectTabButtonWithClickEvent(firstRedAlarmIndex);
		}
	}

	public void OnEnable()
	{
		// TakeUntilDisable ends this subscription on disable, so each enable holds only one
		// subscription. UpdateSummonButtonList runs first because it sets the _mileageType that
		// UpdateUI reads.
		MyAccountInfo.Instance.SummonTemple.TakeUntilDisable(this).Subscribe( data =>
		{
			UpdateSummonButtonList();
			UpdateTabRedAlarm(false);
			UpdateGearTempleTimeEvent();
			SummonTempleMileageReward_.UpdateUI(MyAccountInfo.Instance.SummonTemple.Value, _mileageType);
		}).AddTo(this);

		GreetingScript.Init("SummonTemple", "Salutation");
		// OnClickTab ignores its argument and reads the selected tab from TabList.
		OnClickTab(string.Empty);
		// Added here and removed in OnDisable, which keeps a single registration per enable.
		PanelLayerManager.FocusHandler += OnFocus;

		// Opens only when UpdatedProbabilityInfoPoupuButton has stored indices; each child value
		// becomes one popup entry, and the title is formatted with the stored Description.
		ShowProbabilityInfoPopupButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			if (_probabilityInfoIndices.Count > 0)
			{
				var popupDatas = _probabilityInfoIndices.Childs.Select(j => new ProbabilityInfoPopup.Data(string.Empty, j.Value, null, null)).ToList();
				var title = Util.FormatTranslationString("ProbabilityPopupTitle", _summonDescription_ForProbabilityInfoPopupTitle);
				DialogManager.Instance.CreatePopup("ProbabilityInfoPopup", title, new object[] { popupDatas }, null, true);
			}
		});
	}

	public void OnDisable()
	{
		PanelLayerManager.FocusHandler -= OnFocus;
	}

	/// <summary>
	/// Focus events arrive for every panel, so only this panel's own focus triggers a refresh.
	/// </summary>
	private void OnFocus(GameObject currentPanel, bool hideAllPanels)
	{
		if (currentPanel != gameObject)
		{
			return;
		}

		UpdateSummonButtonList();
		UpdateTabRedAlarm(false);
		UpdateGearTempleTimeEvent();
		SummonTempleMileageReward_.UpdateUI(MyAccountInfo.Instance.SummonTemple.Value, _mileageType);
	}

	/// <summary>
	/// Both hold data from the last tab selection and are read when the probability button is
	/// clicked.
	/// </summary>
	private JSONNode _probabilityInfoIndices = new JSONClass();
	private string _summonDescription_ForProbabilityInfoPopupTitle = string.Empty;

	private void UpdatedProbabilityInfoPoupuButton()
	{
		var eventValue = TabList.GetSelectedTabButtonEventValue();
		_probabilityInfoIndices = new JSONClass();
		// Reset before the lookup so a tab without data doesn't keep the previous tab's indices or
		// leave the button visible.
		_summonDescription_ForProbabilityInfoPopupTitle = string.Empty;
		ShowProbabilityInfoPopupButton.SetActive(false);

		if (TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType.ContainsKey(eventValue) == false)
			return;

		// Only rows with a non-empty ProbabilityIndices count; the first one supplies the indices
		// and the title text.
		var probabilityInfosInCurrentTabs = TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType[eventValue].Where(j => j.ContainsKey("ProbabilityIndices") && j["ProbabilityIndices"].Count > 0).ToList();

		if (probabilityInfosInCurrentTabs.Count > 0)
		{
			// 조건 체크
			if (MenuConfigManager.Instance.CheckUnlockCondition("HideProbability") == true)
			{
				_probabilityInfoIndices = probabilityInfosInCurrentTabs[0]["ProbabilityIndices"];
				_summonDescription_ForProbabilityInfoPopupTitle = probabilityInfosInCurrentTabs[0]["Description"].Value;
				ShowProbabilityInfoPopupButton.SetActive(true);
			}
		}
	}

	public void OnClickTab(string eventValue)
	{
		UpdateSummonButtonList();
		UpdateGearTempleTimeEvent();
		SummonTempleMileageReward_.UpdateUI(MyAccountInfo.Instance.SummonTemple.Value, _mileageType);
		UpdatedProbabilityInfoPoupuButton();
	}

	/// <summary>
	/// Shown only while the GearTemple tab is selected and at least one SummonTemple time event
	/// names GearTemple.
	/// </summary>
	public GameObject GearTempleTimeEvent;
	private void UpdateGearTempleTimeEvent()
	{
		var show = false;

		var selectedEventValue = TabList.GetSelectedTabButtonEventValue();
		if(selectedEventValue == MyEnum.SummonTempleType.GearTemple.ToString())
		{
			var tmpSummonEvents = MyAccountInfo.Instance.GetTimeEventsBy (MyEnum.TimeEventWhat.SummonTemple ,
				true , 
				item => item.TimeEventData["CustomParams"]["SummonTempleType"].Value == MyEnum.SummonTempleType.GearTemple.ToString());

			if(tmpSummonEvents.Count > 0)
			{
				show = true;
			}
		}

		GearTempleTimeEvent.SetActive(show);
	}

	private void UpdateSummonButtonList()
	{
		var type = TabList.GetSelectedTabButtonEventValue();
		// Returns early when the selected value is not a table group, such as when there are no
		// tabs, leaving the list and _mileageType unchanged.
		if (TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType.ContainsKey(type) == false)
		{
			return;
		}

		var templeData = TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType[type][0];

		var useTimeEvent = templeData["UseTimeEventForNewTab"].AsBool;
		// RewardMileage takes precedence: a row with both values above zero gives Mileage.
		if (templeData["RewardMileage"].AsInt > 0)
		{
			_mileageType = MyEnum.MileageRewardType.Mileage;
		}
		else if (templeData["RewardEquipmentMileage"].AsInt > 0)
		{
			_mileageType = MyEnum.MileageRewardType.EquipmentMileage;
		}
		else
		{
			_mileageType = MyEnum.MileageRewardType.None;
		}

		// Event tabs use the single SummonButtonGroupListItemTimeEvent item in place of the tile
		// list.
		SummonButtonGroupTileList.SetActive(!useTimeEvent);
		SummonButtonGroupListItemTimeEvent.SetActive(useTimeEvent);

		var summonInfos = TableUtils.Tables.SummonTempleInfo.SummonTempleInfosGroupingByType[type];

		// Rows are consumed in pairs, so item i shows rows 2i and 2i+1; for example, 4 rows give 2
		// items covering rows 0–1 and 2–3.
		var tabEventItemCount = Util.SafeDivision(summonInfos.Count, 2);
		SummonButtonGroupTileList.Clear();
		SummonButtonGroupTileList.Init();

		for (int i = 0; i < tabEventItemCount; ++i)
		{
			var dataIndex = i * 2;

			SummonButtonGroupListItem newItem = null;

			if (useTimeEvent == true)
			{
				newItem = SummonButtonGroupListItemTimeEvent.summonButtonGroupListItem;

				// 이벤트 정보 세팅
				var tmpSummonEvents = MyAccountInfo.Instance.GetTimeEventsBy (MyEnum.TimeEventWhat.SummonTemple ,
					true , 
					timeEvent => timeEvent.TimeEventData["CustomParams"]["SummonTempleType"].Value == type);

				if(tmpSummonEvents.Count > 0)
				{
					SummonButtonGroupListItemTimeEvent.SetTimeEventData(tmpSummonEvents[0]);
				}
			}
			else
			{
				newItem = SummonButtonGroupTileList.GetItem<SummonButtonGroupListItem>(i);
			}

			newItem.SetData(summonInfos[dataIndex]);

			// Falls back to the second row's Help when the first is empty; the help trigger is
			// hidden when both are empty.
			var helpIndex = summonInfos[dataIndex]["Help"].Value;
			if(string.IsNullOrEmpty(helpIndex) == true)
				helpIndex = summonInfos[dataIndex + 1]["Help"].Value;

			newItem.HelpPopupTrigger.HelpIndex = helpIndex;
			newItem.HelpPopupTrigger.SetActive(string.IsNullOrEmpty(helpIndex) == false);

			// dataIndex is even, so dataIndex % 2 is 0, and buttons 0 and 1 get rows dataIndex and
			// dataIndex + 1.
			newItem.SummonButtons[dataIndex % 2].SetData(summonInfos[dataIndex]);
			newItem.SummonButtons[dataIndex % 2 + 1].SetData(summonInfos[dataIndex + 1]);
		}

		SummonButtonGroupTileList.ResetScrollPosition();

		// Mileage 배수 세팅
		var mileageType = _mileageType.ToString();
		// Disposes the previous one-second timer before any new one starts, so at most one ticks
		// after a rebuild.
		_disposableForSummonTempleMileageMultiply.Clear();
		// Only events whose CustomParams has a true flag named after _mileageType apply, such as
		// "Mileage" or "EquipmentMileage".
		var timeEvents2 = MyAccountInfo.Instance.GetTimeEventsBy (MyEnum.TimeEventWhat.SummonTempleMileageMultiply ,
			true ,
			item => item.TimeEventData ["CustomParams"][mileageType].AsBool);

		if(timeEvents2.Count > 0)
		{
			var timeEvent2 = timeEvents2[0];

			// Hidden until the first tick; StartWith(-1) makes that tick immediate, and the
			// left-time update then decides visibility.
			SummonTempleMileageMultiplyContainer.SetActive(false);
			SummonTempleMileageMultiplyText.SetText("{EVENT : x0 BONUS}", timeEvent2.TimeEventData["CustomParams"]["Multiplier"].AsInt);

			Observable.Interval(TimeSpan.FromSeconds(1.0)).StartWith(-1).TakeUntilDisable(this)
				.Subscribe(_ => {
					UpdateSummonTempleMileageMultiplyLeftTimeText(Util.GetTimeEventState(timeEvent2.TimeEventData)); } )
				.AddTo(_disposableForSummonTempleMileageMultiply).AddTo(this);
		}
		else
		{
			// With no event, the None state hides the container and clears the timer list.
			UpdateSummonTempleMileageMultiplyLeftTimeText(new TimeEventState{ TimeEventStateType = MyEnum.TimeEventStateType.None });

			SummonTempleMileageMultiplyContainer.SetActive(false);
		}

		// Mileage보상 배수 세팅
		_disposableForSummonTempleMileageRewardMultiply.Clear();
		var timeEvents3 = MyAccountInfo.Instance.GetTimeEventsBy (MyEnum.TimeEventWhat.SummonTempleMileageRewardMultiply ,
			true ,
			item => item.TimeEventData["CustomParams"][mileageType].AsBool);


		if(timeEvents3.Count > 0)
		{
			var timeEvent3 = timeEvents3 [0];

			SummonTempleMileageRewardMultiplyContainer.SetActive(false);

			SummonTempleMileageRewardMultiplyText.SetText("{EVENT : 1+0 BONUS}",
				(timeEvent3.TimeEventData ["CustomParams"]["Multiplier"].AsInt-1));

			Observable.Interval(TimeSpan.FromSeconds(1.0)).StartWith(-1).TakeUntilDisable(this)
				.Subscribe(_ => {
					UpdateSummonTempleMileageRewardMultiplyLeftTimeText(Util.GetTimeEventState(timeEvent3.TimeEventData)); } )
				.AddTo(_disposableForSummonTempleMileageRewardMultiply).AddTo(this);
		}
		else
		{
			UpdateSummonTempleMileageRewardMultiplyLeftTimeText(new TimeEventState{ TimeEventStateType = MyEnum.TimeEventStateType.None });

			SummonTempleMileageRewardMultiplyContainer.SetActive(false);
		}
	}

	UniRx.CompositeDisposable _disposableForSummonTempleMileageMultiply = new UniRx.CompositeDisposable();
	/// <summary>
	/// Called once per timer tick. AlwaysActive shows the bonus without a countdown, and
	/// TimeLimitedActive adds the formatted left time. Any other state hides the bonus and clears
	/// its disposable, which stops the timer.
	/// </summary>
	public void UpdateSummonTempleMileageMultiplyLeftTimeText(TimeEventState timeEventState)
	{
		if(timeEventState.TimeEventStateType == MyEnum.TimeEventStateType.AlwaysActive)
		{
			SummonTempleMileageMultiplyContainer.SetActive(true);

			SummonTempleMileageMultiplyLeftTimeContainer.SetActive(false);
		}
		else if (timeEventState.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
		{
			SummonTempleMileageMultiplyContainer.SetActive(true);

			SummonTempleMileageMultiplyLeftTimeContainer.SetActive(true);

			SummonTempleMileageMultiplyLeftTimeText.text = TimeManager.GetLeftTimeInFormat(timeEventState.LeftTime);
		}
		else
		{
			SummonTempleMileageMultiplyContainer.SetActive(false);

			_disposableForSummonTempleMileageMultiply.Clear();
		}
	}

	UniRx.CompositeDisposable _disposableForSummonTempleMileageRewardMultiply = new UniRx.CompositeDisposable();
	/// <summary>
	/// Same state handling as the mileage multiplier, but for the reward multiplier widgets and
	/// their own timer.
	/// </summary>
	public void UpdateSummonTempleMileageRewardMultiplyLeftTimeText(TimeEventState timeEventState)
	{
		if(timeEventState.TimeEventStateType == MyEnum.TimeEventStateType.AlwaysActive)
		{
			SummonTempleMileageRewardMultiplyContainer.SetActive(true);

			SummonTempleMileageRewardMultiplyLeftTimeContainer.SetActive(false);
		}
		else if (timeEventState.TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
		{
			SummonTempleMileageRewardMultiplyContainer.SetActive(true);

			SummonTempleMileageRewardMultiplyLeftTimeContainer.SetActive(true);

			SummonTempleMileageRewardMultiplyLeftTimeText.text = TimeManager.GetLeftTimeInFormat(timeEventState.LeftTime);
		}
		else
		{
			SummonTempleMileageRewardMultiplyContainer.SetActive(false);

			_disposableForSummonTempleMileageRewardMultiply.Clear();
		}
	}

	public void OnEnableAfter_ByPanelLayerManager()
	{
		var lastSceneData = new LoadScene.LastSceneData();
		var lastGameData = new LoadScene.LastGameData();
		// Reads the saved SummonTemple scene data and clears it; the copies filled here are not
		// used later in the method.
		LoadScene.GetAndClearLastSceneData(LoadScene.LAST_SCENE.SummonTemple, ref lastSceneData, ref lastGameData);

		// UI초기화
		UpdateTab();
		// Runs after the tabs are rebuilt, so the alarm scan covers the fresh buttons and opens
		// the first tab with an alarm.
		UpdateTabRedAlarm(true);

		MonoBehaviourSingleton<LoadingScreenHolder>.Instance.Hide();
	}
}
