/*
 * Hosts a vertical tab list with one tab per mission-type time event that is currently
 * time-limited active, plus a container of event sub panels built from prefabs. Refresh rebuilds
 * tabs and panels from scratch on enable and whenever the account's time event data or mission
 * event tick streams emit. It then selects a tab a frame later and keeps each tab's alarm in step
 * with mission event data. Sub panels are cached by resource path and shown or hidden through
 * their CanvasGroup alpha and raycast blocking rather than destroyed, so one is visible and
 * clickable at a time.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class MissionEventPanel : MonoBehaviourSingleton<MissionEventPanel>
{
    public TabList VerticalTabList;
    public Transform SubPanelContainer;

    /// <summary>
    /// Sub panels are keyed by prefab resource path. Two events that map to the same path share one
    /// panel, which is initialised with the first event's id.
    /// </summary>
    Dictionary<string, GameObject> _missionEventSubPanels = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds the MissionEventDatas alarm subscription, so each Refresh can drop the previous one
    /// before adding a new one.
    /// </summary>
    CompositeDisposable _disposable = new CompositeDisposable();

    protected override void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        // Skip(1) drops the first value each stream delivers, and the direct Refresh call below
        // builds the initial state. Both subscriptions end when the panel is disabled, so every
        // enable adds a fresh pair.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeEventDatas.Skip(1).TakeUntilDisable(this).Subscribe(_ =>
                {
                    Refresh();
                }).AddTo(this);
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventTimeTicked.Skip(1).TakeUntilDisable(this).Subscribe(_ =>
                {
                    Refresh();
                }).AddTo(this);
        Refresh();
    }

    void OnDisable()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Each cached path is unloaded, but only while the ResourceManager singleton still exists.
        SubPanelContainer.DestroyAllChildren();
        foreach (var missionEventSubPanel in _missionEventSubPanels)
        {
            var resourcePath = missionEventSubPanel.Key;
            if (MonoBehaviourSingleton<ResourceManager>.IsCreated())
            {
                MonoBehaviourSingleton<ResourceManager>.Instance.Unload(resourcePath, false);
            }
        }

        _missionEventSubPanels.Clear();
    }

    private IEnumerator DelayedSelectTab(int tabIndex)
    {
        // Waits one frame after Refresh rebuilt the tab list, then selects the tab and fires its
        // click event.
        yield return null;
        VerticalTabList.SelectTabButtonWithClickEvent(tabIndex);
    }

    /// <summary>
    /// eventValue is the time event id stored in the tab data. An id that no longer resolves leaves
    /// the current view untouched.
    /// </summary>
    void OnClickVerticalTabList(string eventValue)
    {
        var timeEventId = eventValue;
        var timeEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
        if (timeEventInfo == null)
        {
            return;
        }

        // Every cached panel is hidden first, so the chosen one ends up the only visible and
        // clickable panel.
        _missionEventSubPanels.Values.ToList().ForEach(subPanel =>
                {
                    subPanel.GetComponent<CanvasGroup>().alpha = 0;
                    subPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
                });

        var missionEventIndex = timeEventInfo["CustomParams"]["MissionEventIndex"].Value;
        var missionEventInfo = TableUtils.Tables.MissionEventInfo.Get(missionEventIndex);
        // Type and index form the prefab name; for example, Type Flame with index 4 gives
        // MissionEventFlame_4Panel.
        var missionEventPrefabName = $"MissionEvent{missionEventInfo["Type"].Value}_{missionEventIndex}Panel";
        var missionEventResourcePath = ResourceManager.GetMissionEventPrefabPath(missionEventPrefabName);
        // If Refresh did not create the panel, it is loaded and initialised here on demand. A
        // CanvasGroup is added when the prefab lacks one, because showing and hiding rely on it.
        if (!_missionEventSubPanels.ContainsKey(missionEventResourcePath))
        {
            var missionEventPrefab = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(missionEventResourcePath, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            var missionEventPanel = Instantiate(missionEventPrefab);
            missionEventPanel.transform.SetParent(SubPanelContainer);
            missionEventPanel.transform.localPosition = Vector3.zero;
            missionEventPanel.transform.localScale = Vector3.one;
            missionEventPanel.GetComponent<MissionEventParentPanel>().Init(timeEventId);
            if (missionEventPanel.GetComponent<CanvasGroup>() == null)
            {
                missionEventPanel.AddComponent<CanvasGroup>();
            }

            _missionEventSubPanels.Add(missionEventResourcePath, missionEventPanel);
        }

        _missionEventSubPanels[missionEventResourcePath].GetComponent<CanvasGroup>().alpha = 1;
        _missionEventSubPanels[missionEventResourcePath].GetComponent<CanvasGroup>().blocksRaycasts = true;
        // OnShowPanel runs on every selection, including when the panel was already cached and
        // visible.
        _missionEventSubPanels[missionEventResourcePath].GetComponent<MissionEventParentPanel>().OnShowPanel();
    }

    void Refresh()
    {
        // Everything is rebuilt: cached panels and their objects, tab buttons and tab data, and
        // the previous alarm subscription.
        _missionEventSubPanels.Clear();
        SubPanelContainer.DestroyAllChildren();
        VerticalTabList.ClearTabButton();
        VerticalTabList.ClearTabButtonData();
        _disposable.Clear();
        var missionEventInfos = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventsByWhat(MyEnum.TimeEventWhat.MissionEvent);
        missionEventInfos.ForEach(timeEventInfo =>
                {
                    // Only events in the TimeLimitedActive state get a tab and a panel, so tab
                    // indices follow the order of the active events.
                    if (Util.GetTimeEventState(timeEventInfo).TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
                    {
                        var missionEventIndex = timeEventInfo["CustomParams"]["MissionEventIndex"].Value;
                        var missionEventInfo = TableUtils.Tables.MissionEventInfo.Get(missionEventIndex);
                        var eventValue = timeEventInfo["Id"].Value;
                        var sprite = MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(ResourceManager.GetMissionEventIconPath(missionEventIndex), null, MyEnum.RESOURCE_GROUP.USE_INSTANT);
                        var tabButtonData = new TabList.TabButtonData(missionEventInfo["Name"].Value, eventValue, sprite);
                        VerticalTabList.AddTabButtonData(tabButtonData);

                        var missionEventPrefabName = $"MissionEvent{missionEventInfo["Type"].Value}_{missionEventIndex}Panel";
                        var missionEventResourcePath = ResourceManager.GetMissionEventPrefabPath(missionEventPrefabName);
                        if (!_missionEventSubPanels.ContainsKey(missionEventResourcePath))
                        {
                            var missionEventPrefab = (GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(missionEventResourcePath, MyEnum.RESOURCE_GROUP.USE_INSTANT);
                            var missionEventPanel = Instantiate(missionEventPrefab);
                            missionEventPanel.transform.SetParent(SubPanelContainer);
                            missionEventPanel.transform.localPosition = Vector3.zero;
                            missionEventPanel.transform.localScale = Vector3.one;
                            missionEventPanel.GetComponent<MissionEventParentPanel>().Init(eventValue);
                            // A newly added CanvasGroup starts hidden until a tab selects its
                            // panel.
                            if (missionEventPanel.GetComponent<CanvasGroup>() == null)
                            {
                                missionEventPanel.AddComponent<CanvasGroup>();
                                missionEventPanel.GetComponent<CanvasGroup>().alpha = 0;
                                missionEventPanel.GetComponent<CanvasGroup>().blocksRaycasts = false;
                            }

                            _missionEventSubPanels.Add(missionEventResourcePath, missionEventPanel);
                        }
                    }
                });

        VerticalTabList.Init();
        // With no active event, the whole panel is hidden, and no tab is selected or alarm
        // subscribed.
        if (VerticalTabList.GetTabButtonCount() == 0)
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(gameObject);
            return;
        }

        var firstTabIndex = 0;
        var startSwitchIndex = 0;
        // Finds the first active event whose rewards can be collected and uses its position among
        // active events as the tab index. For events [A active, B inactive, C active with reward],
        // A raises startSwitchIndex to 1, B is skipped, and C gives tab 1. If no event qualifies,
        // tab 0 is used.
        for (var i = 0; i < missionEventInfos.Count; i++)
        {
            var missionEventInfo = missionEventInfos[i];
            if (
                Util.GetTimeEventState(missionEventInfo).TimeEventStateType == MyEnum.TimeEventStateType.TimeLimitedActive)
            {
                var missionEventIndex = missionEventInfo["CustomParams"]["MissionEventIndex"].Value;
                if (Util.CheckMissionEventRewardEnabled(missionEventIndex))
                {
                    firstTabIndex = startSwitchIndex;
                    break;
                }

                startSwitchIndex++;
            }
        }

        StartCoroutine("DelayedSelectTab", firstTabIndex);

        // Sets each tab's alarm from whether its event's rewards can be collected, on every
        // MissionEventDatas emission until disable or the next Refresh. Every tab button must be a
        // TabButtonAlarm for the cast to succeed, and tabs whose time event no longer resolves are
        // skipped.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
                {
                    var tabButtonCount = VerticalTabList.GetTabButtonCount();
                    for (var i = 0; i < tabButtonCount; i++)
                    {
                        var tabButton = (TabButtonAlarm)VerticalTabList.GetTabButton(i);
                        var timeEventId = tabButton.EventValue;
                        var timeEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetTimeEventDataById(timeEventId);
                        if (timeEventInfo == null)
                        {
                            continue;
                        }

                        var missionEventIndex = timeEventInfo["CustomParams"]["MissionEventIndex"].Value;
                        if (Util.CheckMissionEventRewardEnabled(missionEventIndex))
                        {
                            tabButton.SetAlarm(true, false);
                        }
                        else
                        {
                            tabButton.SetAlarm(false, false);
                        }
                    }
                }).AddTo(_disposable);
    }
}
