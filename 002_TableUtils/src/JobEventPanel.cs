/*
 * Shows a tabbed panel of active job events and world job events. Refresh rebuilds the tabs and
 * sub-panels from account data for time-limited active events that have an empty Where list and,
 * if they name user tags, a matching tag. One frame later it selects the first tab with a red
 * alarm. Choosing a tab hides every sub-panel through its CanvasGroup and shows the one for that
 * event, creating it if it is missing. While the panel is enabled, account streams trigger Refresh
 * or alarm updates, and focusing the panel requests world job event data again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using SimpleJSON;

public class JobEventPanel : MonoBehaviourSingleton<JobEventPanel> {
	protected override void Awake() {
		base.Awake();
	}

	public TabList VerticalTabList;
	public Transform SubPanelContainer;

	/// <summary>
	/// Keyed by the sub-panel prefab's resource path, so each path has at most one instance.
	/// OnDestroy uses the keys to unload those resources.
	/// </summary>
	Dictionary<string, GameObject> _commonJobEventSubPanels =
		new Dictionary<string, GameObject>();

	CompositeDisposable _disposable = new CompositeDisposable();

	void OnEnable() {
		PanelLayerManager.FocusHandler += OnFocus;
		// Skip(1) ignores each stream's first emission, so subscribing does not repeat the Refresh
		// at the end of this method. TakeUntilDisable ends these subscriptions, and each OnEnable
		// makes them again.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeEventDatas.Skip(1)
			.TakeUntilDisable(this).Subscribe(_ => {
			Refresh();
		}).AddTo(this);
		MonoBehaviourSingleton<MyAccountInfo>.Instance.CommonJobEventTimeTicked.Skip(1)
			.TakeUntilDisable(this).Subscribe(_ => {
			Refresh();
		}).AddTo(this);
		MonoBehaviourSingleton<MyAccountInfo>.Instance.JobEventDatas.Skip(1)
			.TakeUntilDisable(this).Subscribe(_ => {
			_refreshAlarmOnTab();
		}).AddTo(this);
		MonoBehaviourSingleton<MyAccountInfo>.Instance.WorldJobEventDatas.Skip(1)
			.TakeUntilDisable(this).Subscribe(_ => {
			_refreshAlarmOnTab();
		}).AddTo(this);

		Refresh();
	}

	void OnDisable() {
		// Mirrors the += in OnEnable, so the static handler stops calling this panel while it is
		// inactive.
		PanelLayerManager.FocusHandler -= OnFocus;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		SubPanelContainer.DestroyAllChildren();

		foreach(var item in _commonJobEventSubPanels) {
			var resourcePath = item.Key;
			// Unloads only while the ResourceManager singleton still exists.
			if(MonoBehaviourSingleton<ResourceManager>.IsCreated()) {
				MonoBehaviourSingleton<ResourceManager>.Instance.Unload(resourcePath);
			}
		}
		_commonJobEventSubPanels.Clear();
	}

	IEnumerator DelayedSelectTab(int tabIndex) {
		yield return null;
		// A negative index from the caller falls back to the first tab.
		if(tabIndex < 0) {
			tabIndex = 0;
		}
		VerticalTabList.SelectTabButtonWithClickEvent(tabIndex);
	}

	/// <summary>
	/// Tries to open timeEventId's sub-panel as the given event type. It returns false if the event
	/// is unknown, if its CustomParams lacks a "&lt;what&gt;Index" key, if the info has a non-empty
	/// Where list, or if the prefab fails to load, so the caller can try the other type. For
	/// example, WorldJobEvent reads CustomParams.WorldJobEventIndex, the WorldJobEventInfo table
	/// and the WorldJobEventSubPanel_&lt;index&gt; prefab.
	/// </summary>
	bool _onClickVerticalTabList<T>(MyEnum.TimeEventWhat what, string timeEventId)
		where T : CommonJobEventSubPanelBase {
		var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(
			timeEventId);

		if(timeEventData == null) {
			return false;
		}

		var whatString = what.ToString();
		if(!timeEventData["CustomParams"].ContainsKey(whatString + "Index")) {
			return false;
		}
		var jobEventIndex = timeEventData["CustomParams"][whatString + "Index"].Value;
		var jobEventInfo = JSONManager.GetSJObject(whatString + "Info")[jobEventIndex];
		if(jobEventInfo.ContainsKey("Where") && jobEventInfo["Where"].Count > 0) {
			return false;
		}

		// Sets alpha to 0 and stops raycasts, which hides sub-panels without destroying them, so
		// switching tabs does not instantiate them again.
		_commonJobEventSubPanels.Values.ToList().ForEach(subPanel => {
			subPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
			subPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
		});

		var panelName = whatString + "SubPanel_" + jobEventIndex;
		var resourcePath = ResourceManager.GetCommonJobEventPrefabPath(panelName);
		if(!_commonJobEventSubPanels.ContainsKey(resourcePath)) {
			var prefab = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(
				resourcePath);
			if(prefab == null) {
				Debug.LogError(panelName + " 프리팹을 찾지 못했습니다.");
				return false;
			}
			var subPanel = Instantiate(prefab);
			subPanel.transform.SetParent(SubPanelContainer);
			subPanel.transform.localPosition = Vector3.zero;
			subPanel.transform.localScale = Vector3.one;
			subPanel.GetComponent<T>().Init(timeEventId);
		
			// Ensures the CanvasGroup that both the hide loop and the show step below depend on.
			if(subPanel.GetComponent<CanvasGroup>() == null) {
				subPanel.AddComponent<CanvasGroup>();
			}
			_commonJobEventSubPanels.Add(resourcePath, subPanel);
		}
		_commonJobEventSubPanels[resourcePath].GetComponent<CanvasGroup>().alpha = 1.0f;
		_commonJobEventSubPanels[resourcePath].GetComponent<CanvasGroup>().blocksRaycasts = true;

		if(what == MyEnum.TimeEventWhat.WorldJobEvent) {
			_refreshWorldJobEvent();
		}

		return true;
	}

	void OnClickVerticalTabList(string eventValue) {
		var timeEventId = eventValue;
		// JobEvent is tried first; an id without a JobEventIndex falls through to WorldJobEvent.
		var jobEventClicked = _onClickVerticalTabList<JobEventSubPanelBase>(
			MyEnum.TimeEventWhat.JobEvent, timeEventId);

		if(!jobEventClicked) {
			_onClickVerticalTabList<WorldJobEventSubPanelBase>(MyEnum.TimeEventWhat.WorldJobEvent,
				timeEventId);
		}
	}

	/// <summary>
	/// Adds a tab for each eligible event of one type and creates its sub-panel in advance, once
	/// per prefab path. The filters match _onClickVerticalTabList, plus the user-tag check.
	/// </summary>
	void _addTab<T>(MyEnum.TimeEventWhat what) where T : CommonJobEventSubPanelBase {
		var whatString = what.ToString();
		var timeEventList = MonoBehaviourSingleton<MyAccountInfo>.Instance.
			GetTimeEventsByWhat(what);
		foreach(var timeEventData in timeEventList) {
			var state = Util.GetTimeEventState(timeEventData);
			if(state.TimeEventStateType != MyEnum.TimeEventStateType.TimeLimitedActive) {
				continue;
			}

			var timeEventIndex = timeEventData["Id"].Value;
			var jobEventIndex = timeEventData["CustomParams"][whatString + "Index"].Value;
			var jobEventInfo = JSONManager.GetSJObject(whatString + "Info")[jobEventIndex];
			if(jobEventInfo.ContainsKey("Where") && jobEventInfo["Where"].Count > 0) {
				continue;
			}
			if(jobEventInfo["UserTagNames"].Count > 0 &&
				!MonoBehaviourSingleton<MyAccountInfo>.Instance.ExistAnyUserTags(
					jobEventInfo["UserTagNames"]))
			{
				continue;
			}

			var icon = MonoBehaviourSingleton<ResourceManager>.Instance.
				LoadSprite(ResourceManager.GetCommonJobEventIconPath(jobEventIndex));
			VerticalTabList.AddTabButtonData(new TabList.TabButtonData(
				jobEventInfo["Name"].Value, timeEventIndex, icon, sortingOrder:
				jobEventInfo["SortingOrder"].AsInt));

			var panelName = whatString + "SubPanel_" + jobEventIndex;
			var resourcePath = ResourceManager.GetCommonJobEventPrefabPath(panelName);
			if(!_commonJobEventSubPanels.ContainsKey(resourcePath)) {
				var prefab = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(
					resourcePath);
				// A missing prefab skips only the sub-panel; the tab has already been added above.
				if(prefab == null) {
					Debug.Log(panelName + " 프리팹을 찾지 못했습니다.");
					continue;
				}
				var subPanel = Instantiate(prefab);
				subPanel.transform.SetParent(SubPanelContainer);
				subPanel.transform.localPosition = Vector3.zero;
				subPanel.transform.localScale = Vector3.one;
				subPanel.GetComponent<T>().Init(timeEventIndex);

				// Only a CanvasGroup added here starts hidden. A prefab that brings its own keeps
				// its alpha until a tab click hides it.
				if(subPanel.GetComponent<CanvasGroup>() == null) {
					subPanel.AddComponent<CanvasGroup>();
					subPanel.GetComponent<CanvasGroup>().alpha = 0.0f;
					subPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
				}
				_commonJobEventSubPanels.Add(resourcePath, subPanel);
			}
		}
	}

	void Refresh() {
		_commonJobEventSubPanels.Clear();
		SubPanelContainer.DestroyAllChildren();
		VerticalTabList.ClearTabButton();
		VerticalTabList.ClearTabButtonData();
		_disposable.Clear();

		// World job event tabs are added before job event tabs.
		_addTab<WorldJobEventSubPanelBase>(MyEnum.TimeEventWhat.WorldJobEvent);
		_addTab<JobEventSubPanelBase>(MyEnum.TimeEventWhat.JobEvent);

		VerticalTabList.Init();

		// If no event qualifies, the panel closes itself instead of showing an empty list.
		if(VerticalTabList.GetTabButtonCount() == 0) {
			MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(
				gameObject);
			return;
		}

		_refreshAlarmOnTab();

		// Alarms are set just before this, so the red-alarm lookup sees current reward states.
		var firstRedAlarmTabIndex = VerticalTabList.GetTabIndexFirstRedAlarmOn();
		StartCoroutine("DelayedSelectTab", firstRedAlarmTabIndex);
	}

	/// <summary>
	/// Turns each tab's alarm on when its event has a reward to claim, using the reward check for
	/// that event type. Every tab button is cast to TabButtonAlarm, and events no longer found are
	/// skipped.
	/// </summary>
	void _refreshAlarmOnTab() {
		var count = VerticalTabList.GetTabButtonCount();
		for(var i = 0; i < count; i++) {
			var btn = (TabButtonAlarm)VerticalTabList.GetTabButton(i);
			var timeEventId = btn.EventValue;
			var timeEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.
				GetTimeEventDataById(timeEventId);
			if(timeEventData == null) {
				continue;
			}

			if(timeEventData["What"].Value == MyEnum.TimeEventWhat.JobEvent.ToString()) {
				var jobEventIndex = timeEventData["CustomParams"]["JobEventIndex"].Value;
				if(Util.CheckJobEventRewardEnabled(jobEventIndex)) {
					btn.SetAlarm(true, false);
				} else {
					btn.SetAlarm(false, false);
				}
			} else if(timeEventData["What"].Value ==
				MyEnum.TimeEventWhat.WorldJobEvent.ToString()) {
				var jobEventIndex = timeEventData["CustomParams"]["WorldJobEventIndex"].Value;
				if(Util.CheckWorldJobEventRewardEnabled(jobEventIndex)) {
					btn.SetAlarm(true, false);
				} else {
					btn.SetAlarm(false, false);
				}
			}
		}
	}

	void OnFocus(GameObject go, bool hidingAllPanels) {
		// Reacts only when this panel is the one being focused.
		if(go != gameObject) {
				return;
		}
		_refreshWorldJobEvent();
	}

	/// <summary>
	/// Sends a WorldJobEvent_Get request for each world job event tab. Subscribe() with no handlers
	/// only starts the request, so the result is not used here, and TakeUntilDisable ends the
	/// subscription on disable.
	/// </summary>
	void _refreshWorldJobEvent() {
		VerticalTabList._tabButtonData.ForEach((info) => {
			var timeEventId = info._eventValue;
			var timeEventData =  MonoBehaviourSingleton<MyAccountInfo>.Instance.
				GetTimeEventDataById(timeEventId);
			if(timeEventData == null) {
				return;
			}
			if(timeEventData["What"].Value != MyEnum.TimeEventWhat.WorldJobEvent.ToString()) {
				return;
			}
			var worldJobEventIndex = timeEventData["CustomParams"]["WorldJobEventIndex"].Value;
			MonoBehaviourSingleton<HTTPNetworkManager>.Instance.
				WorldJobEvent_Get_AsObservable(worldJobEventIndex).
				TakeUntilDisable(this).
				Subscribe();
		});
	}
}
