/*
 * Drives a day-tabbed mission event panel. Start builds one tab per Day value of the event's
 * day-reward table, then re-checks tab locks every second against the event start date. Each
 * change to the account's mission event data, and each tab click, runs Refresh for the selected
 * day. Refresh pools reward rows, sorts them, updates the day-reward item and sets alarm and
 * all-rewarded marks on unlocked tabs. The static CanReceiveReward decides whether any unlocked
 * mission or day reward is waiting, for one day or all days.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType007_Panel : MissionEventParentPanel
{
    public MissionEventType007_DayRewardItem MissionEventType007_DayRewardItem_;
    public GameObject MissionEventType007_RewardItem_Prefab;
    public Transform[] ItemContainer;
    public CustomLayoutManager CustomLayoutManager_;
    public TabList TabList_;

    private List<MissionEventType007_RewardItem> _missoinEventType007_RewardItems = new List<MissionEventType007_RewardItem>();
    /// <summary>
    /// Day of the selected tab; reset to 1 on enable and set by Refresh.
    /// </summary>
    int _currentDay;
    
    private void Start()
    {
        var missionEventInfo = GetMissionEventTableInfo();
        if (missionEventInfo != null)
        {
            string dayRewardInfoTableName = missionEventInfo["Params"]["DayRewardInfoTable"].Value;
            var dayRewardInfoTable = JSONManager.GetSJObject(dayRewardInfoTableName);
            // Day values from every table row are ordered by their text, and each becomes one tab
            // in that order.
            var dayRewardInfoList = dayRewardInfoTable.AsObject.GetAsDictionary().Values.Select(v => v["Day"].Value).OrderBy(v => v).ToList();
            dayRewardInfoList.ForEach(day =>
            {
                string tabName = UnityEngine.UI.CustomText.translateTextWithParams("{MissionEventType007_TabName}", day);
                var data = new TabList.TabButtonData(tabName, day, null);
                TabList_.AddTabButtonData(data);
            });
        }
        TabList_.Init();
        // StartWith runs the check once right away. Both dates are cut to midnight, so only
        // calendar days count: started on the 1st and today the 3rd, days 1 to 3 are open and day
        // 4 is locked.
        Observable.Interval(System.TimeSpan.FromSeconds(1.0f)).StartWith(-1).TakeUntilDestroy(this).Subscribe(_ =>
        {
            int tabButtonCount = TabList_.GetTabButtonCount();
            for (int i = 0; i < tabButtonCount; i += 1)
            {
                MissionEventType007_TabButton tabButton = (MissionEventType007_TabButton)TabList_.GetTabButton(i);
                System.DateTime startAt = this.GetStartAtByLocalTimeBase();
                System.DateTime endAt = System.DateTime.Now;
                startAt = new System.DateTime(startAt.Year, startAt.Month, startAt.Day, 0, 0, 0);
                endAt = new System.DateTime(endAt.Year, endAt.Month, endAt.Day, 0, 0, 0);
                bool isLock = (((endAt - startAt).Days + 1) < int.Parse(tabButton.EventValue));
                tabButton.SetLock(isLock);
            }
        });
    }

    void OnEnable()
    {
        this._currentDay = 1;
        this._missoinEventType007_RewardItems.Clear();
        // TakeUntilDisable ends this subscription on disable, and the next enable subscribes
        // again; nothing is drawn until table info and the base's time event id both exist.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.TakeUntilDisable(this).Subscribe(_ =>
        {
            if (GetMissionEventTableInfo() == null || string.IsNullOrEmpty(this._timeEventId)) return;
            Refresh(_currentDay);
        }).AddTo(this);
    }

    public override void OnShowPanel()
    {
        // Selects the first tab, then moves to the first tab whose alarm is on, if any.
        TabList_.SelectTabButtonWithClickEvent(0);
        for (int i = 0; i < TabList_._tabButtonList.Count; i += 1)
        {
            MissionEventType007_TabButton tabButton = (MissionEventType007_TabButton)(TabList_._tabButtonList[i]);
            if (tabButton.IsAlarmOn())
            {
                TabList_.SelectTabButtonWithClickEvent(i);
                break;
            }
        }
    }

    void Refresh(int currentDay)
    {
        _currentDay = currentDay;
        // Pooled rows are released before the early return, so an empty account entry leaves the
        // list empty.
        CustomLayoutManager_.ReleaseAll();
        var tableInfo = GetMissionEventTableInfo();
        var missionEventInfo = GetMissionEventInfo();

        if (missionEventInfo.Count == 0) return;

        int totalFlagCount = 0;
        int maxFlagCount = 0;

         foreach (var subTableInfo in GetMissionEventSubTableInfo())
        {
            // Only the chosen day's rows are built; maxFlagCount counts them and totalFlagCount
            // counts those whose Init reports rewarded.
            if (subTableInfo["Day"].AsInt != currentDay) continue;

            maxFlagCount += 1;
            MissionEventType007_RewardItem item = this.CustomLayoutManager_.Get<MissionEventType007_RewardItem>();
            bool rewarded = item.Init(tableInfo["Index"].Value, subTableInfo, missionEventInfo);
            if (rewarded) totalFlagCount += 1;
        }

        MissionEventType007_RewardItem[] rewardItems = this.CustomLayoutManager_.ItemContainer.GetComponentsInChildren<MissionEventType007_RewardItem>();
        // Rows with a receive button come first, then other unfinished rows, then completed ones;
        // LINQ ordering is stable, so table order holds within each group, and SetSiblingIndex
        // applies the order to the layout.
        rewardItems = rewardItems.OrderByDescending(rewardItem => rewardItem.ReceiveRewardButton.gameObject.activeSelf == true)
                                    .ThenByDescending(rewardItem => rewardItem.Completed.activeSelf == false).ToArray();
        for (int i = 0; i < rewardItems.Length; i += 1)
        {
            rewardItems[i].transform.SetSiblingIndex(i);
        }

        string dayRewardInfoTableName = tableInfo["Params"]["DayRewardInfoTable"].Value;

        bool dayRewarded = missionEventInfo["RewardedDays"].AsArray.GetAsList().Exists((info) => info.AsInt == this._currentDay);
        MissionEventType007_DayRewardItem_.Init(this._missionEventIndex, currentDay, maxFlagCount, totalFlagCount, dayRewarded);

        // Refresh Tab
        int tabButtonCount = TabList_.GetTabButtonCount();
        for (int i = 0; i < tabButtonCount; i += 1)
        {
            MissionEventType007_TabButton tabButton = (MissionEventType007_TabButton)(TabList_.GetTabButton(i));
            if (tabButton.IsLock()) continue;

            int checkDay = int.Parse(tabButton.EventValue);
            bool canReceiveReward = CanReceiveReward(this._missionEventIndex, checkDay);
            tabButton.SetAlarm(canReceiveReward);
            tabButton.SetAllRewarded(IsAllRewardReceived(checkDay));
        }
    }

    public void OnClickTab(string eventValue)
    {
        int currentDay = int.Parse(eventValue);
        Refresh(currentDay);
    }

    /// <summary>
    /// Looks only at RewardedDays for the day's own reward; the day's mission rows are not checked.
    /// </summary>
    public bool IsAllRewardReceived(int checkDay)
    {
        SimpleJSON.JSONNode missionEventInfo = GetMissionEventInfo();
        bool rewarded = missionEventInfo["RewardedDays"].AsArray.GetAsList().Exists((info) => info.AsInt == checkDay);
        return rewarded;
    }

    /// <summary>
    /// checkDay 0 checks every unlocked day, any other value only that day. Returns true once an
    /// unlocked mission reaches its Count unrewarded, or when all tallied missions of a day are
    /// rewarded while that day is not yet in RewardedDays.
    /// </summary>
    public static bool CanReceiveReward(string missionEventIndex, int checkDay = 0)
    {
        var missionEventTableInfo = JSONManager.GetSJObject(string.Format("MissionEvent{0}Info", missionEventIndex));
        var missionEventDayRewardInfoTable = JSONManager.GetSJObject(string.Format("MissionEvent{0}DayRewardInfo", missionEventIndex));
        var missionEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value[missionEventIndex];

        int lockedDay = _isLockedDay(missionEventIndex);

        Dictionary<int, int> totalDayCount = new Dictionary<int, int>(); // key : day, value : 최대 rewardCount
        Dictionary<int, int> completeDayCount = new Dictionary<int, int>(); // key : day, value : 현재 complete rewardCount
        for (int i = 0; i < missionEventTableInfo.Count; i += 1)
        {
            SimpleJSON.JSONNode rewardItemInfo = missionEventTableInfo.GetValueByIndex(i);
            if (checkDay != 0 && rewardItemInfo["Day"].AsInt != checkDay) continue; // 특정 날을 체크할 경우

            string index = rewardItemInfo["Index"].Value;
            // Missions without an account entry are skipped, so they count in neither tally.
            if (missionEventInfo.ContainsKey(index) == false) continue;
            int currentCount = missionEventInfo[index]["CurrentCount"].AsInt;
            bool rewarded = missionEventInfo[index]["Rewarded"].AsBool;
            int count = rewardItemInfo["Count"].AsInt;
            int day = rewardItemInfo["Day"].AsInt;
            if (currentCount >= count && rewarded == false && day < lockedDay)
            {
                return true;
            }

            // Only days below lockedDay are tallied; with no matching time event lockedDay is 1,
            // so no day of 1 or more counts.
            if ( day < lockedDay)
            {
                if (completeDayCount.ContainsKey(day) == false) completeDayCount[day] = 0;
                if (rewarded) completeDayCount[day] += 1;

                if (totalDayCount.ContainsKey(day) == false) totalDayCount[day] = 1;
                else totalDayCount[day] += 1;
            }
        }

        SimpleJSON.JSONNode eventTableInfo = TableUtils.Tables.MissionEventInfo.Get(missionEventIndex);
        string dayRewardInfoTableName = eventTableInfo["Params"]["DayRewardInfoTable"].Value;
        if (checkDay == 0)
        {
            foreach(var key in totalDayCount.Keys)
            {
                bool isReceive = missionEventInfo["RewardedDays"].AsArray.GetAsList().Exists((info) => info.AsInt == key);
                // For example, a day with 3 of 3 tallied missions rewarded and its day reward
                // unclaimed makes the result true.
                if (isReceive == false && completeDayCount[key] >= totalDayCount[key])
                {
                    return true;
                }
            }
        }
        else
        {
            bool isReceive = missionEventInfo["RewardedDays"].AsArray.GetAsList().Exists((info) => info.AsInt == checkDay);
            if (isReceive == false && totalDayCount.ContainsKey(checkDay) && completeDayCount[checkDay] >= totalDayCount[checkDay])
            {
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Returns one more than the last open day: started today gives 2, so only day 1 is open;
    /// started two calendar days ago gives 4, opening days 1 to 3. Without a matching time event it
    /// returns 1. Enum.Parse throws if Type names no MissionEventType member.
    /// </summary>
    static int _isLockedDay(string missionEventIndex)
    {
        var missionEventType = (MyEnum.MissionEventType)System.Enum.Parse(typeof(MyEnum.MissionEventType), TableUtils.Tables.MissionEventInfo.Get(missionEventIndex)["Type"].Value);
        var timeEventInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeEventDatas.Value.Find(item => item["What"].Value == "MissionEvent" && item["CustomParams"]["MissionEventIndex"].Value == missionEventIndex);
        if (timeEventInfo != null)
        {
            System.DateTime startAt = System.DateTime.Parse(timeEventInfo["TimeLimitParams"]["StartAt"].Value);
            System.DateTime endAt = System.DateTime.Now;
            startAt = new System.DateTime(startAt.Year, startAt.Month, startAt.Day, 0, 0, 0);
            endAt = new System.DateTime(endAt.Year, endAt.Month, endAt.Day, 0, 0, 0);
            return (endAt - startAt).Days + 2;
        }
        return 1;
    }
}
