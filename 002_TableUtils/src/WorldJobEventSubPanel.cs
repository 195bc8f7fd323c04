/*
 * Fills a world job event panel from account data in the MyAccountInfo singleton and from JSON
 * event tables reached through the base class. Awake collects the slot objects once. OnEnable
 * subscribes to account updates and re-runs Init for the stored _timeEventId whenever world job
 * data changes, until the panel is disabled. Init builds the job rows, the optional completion
 * reward row, the progress images and the count texts, then the rank reward rows. Job rows go into
 * fixed PrefabAttacher slots, fixed WorldJobListItem slots or rows pooled by a
 * CustomLayoutManager, checked in that order.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class WorldJobEventSubPanel : WorldJobEventSubPanelBase
{
    /// <summary>
    /// One rank reward row is created per entry, and each row receives the whole array plus its own
    /// position in it.
    /// </summary>
    public int[] RankRewardPercents;

    /// <summary>
    /// When this is assigned, job rows are always pooled from it and both fixed slot lists are
    /// ignored.
    /// </summary>
    public CustomLayoutManager CustomLayoutManager_WorldJobListItem;
    public CustomLayoutManager CustomLayoutManager_WorldJobRankRewardItem;
    public PrefabAttacher CompleteRewardListItem_PrefabAttacher;

    public RectTransform ItemContainer_WorldJobListItem;
    public RectTransform ItemContainer_WorldJobRankRewardItem;

    public RectTransform ProgressImageContainer;

    public CustomText TotalCount;
    public CustomText CompletedWorldJobCount;

    #region 이벤트 누적 토큰 수
    public ExtendButton ShortCutButton;
    public CustomText EventToken;
    public string EventTokenStringKey;
    #endregion

    /// <summary>
    /// Filled in Awake. When the container holds no PrefabAttacher, this list stays empty and the
    /// matching direct component list below is used instead.
    /// </summary>
    private List<PrefabAttacher> WorldJobListItemPrefabAttachers;
    private List<PrefabAttacher> WorldJobRankRewardItemPrefabAttachers;

    private List<WorldJobListItem> WorldJobListItems;
    private List<WorldJobRankRewardItem> WorldJobRankRewardItems;
    private List<Image> ProgressImages;

    // Component 스크립트가 붙어있는 오브젝트가 활성화 상태일 때 불린다.
    protected override void Awake()
    {
        base.Awake();

        if(ItemContainer_WorldJobListItem != null)
        {
            WorldJobListItemPrefabAttachers = ItemContainer_WorldJobListItem.GetComponentsInChildren<PrefabAttacher>().ToList();
        }

        // Falls back to WorldJobListItem components placed directly in the hierarchy only when no
        // PrefabAttacher was found under the container.
        if (ItemContainer_WorldJobListItem != null && WorldJobListItemPrefabAttachers.Count <= 0)
        {
            WorldJobListItems = ItemContainer_WorldJobListItem.GetComponentsInChildren<WorldJobListItem>().ToList();
        }

        if(ItemContainer_WorldJobRankRewardItem != null)
        {
            WorldJobRankRewardItemPrefabAttachers = ItemContainer_WorldJobRankRewardItem.GetComponentsInChildren<PrefabAttacher>().ToList();
        }

        if (ItemContainer_WorldJobRankRewardItem != null && WorldJobRankRewardItemPrefabAttachers.Count <= 0)
        {
            WorldJobRankRewardItems = ItemContainer_WorldJobRankRewardItem.GetComponentsInChildren<WorldJobRankRewardItem>().ToList();
        }

        if(ProgressImageContainer != null)
        {
            // GetComponentsInChildren also returns an Image on the container itself, so such an
            // image would take the first progress slot.
            ProgressImages = ProgressImageContainer.GetComponentsInChildren<Image>().ToList();
        }
    }

    private void OnEnable()
    {
        //창이 열렸을 때에만, 변경된 public 필드를 업데이트 해준다.
        //그리고, 별다른 게 필요하진 않으므로, 작업이 끝나면, Unsubscribe 해준다.
        MonoBehaviourSingleton<MyAccountInfo>.Instance.WorldJobEventDatas
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                // Skips the refresh while no event info is loaded or no time event id is stored,
                // so emissions before the first Init do nothing.
                if (GetWorldJobEventInfo() == null || string.IsNullOrEmpty(_timeEventId))
                {
                    return;
                }

                Init(_timeEventId);
            })
            .AddTo(this);

        if (ShortCutButton != null)
        {
            ShortCutButton.OnClickAsObservable()
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    JSONNode jData = GetWorldJobEventInfo();
                    if (jData == null)
                    {
                        return;
                    }

                    // Opens the quick menu entry that the event info names under QuickMenuIndex.
                    // If no event info is loaded, the click does nothing.
                    QuestInfoButton.ProcessQuickMenuInfo(jData["QuickMenuIndex"]);
                });
        }

        if (EventToken)
        {
            if (string.IsNullOrEmpty(EventTokenStringKey))
            {
                // An empty key in the Inspector falls back to this default format key.
                EventTokenStringKey = "{JobEventSubPanel_MyEventToken}";
            }

            MonoBehaviourSingleton<MyAccountInfo>.Instance.EventToken
                .TakeUntilDisable(this)
                .Subscribe(_ =>
                {
                    // Reads the current Value rather than the emitted item and passes it to the
                    // format key as its argument.
                    EventToken.SetText(EventTokenStringKey, MonoBehaviourSingleton<MyAccountInfo>.Instance.EventToken.Value);
                });
        }
    }

    /// <summary>
    /// Builds everything except the rank rewards. It returns early when the account holds no data
    /// for this event, leaving the existing rows as they were.
    /// </summary>
    private void _initAll_ExceptWorldJobRankRewardItem()
    {
        JSONNode jWorldJobEventData = GetWorldJobEventData();
        if (jWorldJobEventData == null || jWorldJobEventData.Count == 0)
        {
            return;
        }
        Debug.Log(jWorldJobEventData);
        
        JSONNode jWorldJobEventInfo = GetWorldJobEventInfo();
        List<JSONNode> jWorldJobInfos = GetWorldJobInfo();

        // With UseSortingRewardable, jobs whose reward can be claimed come first, and SortingOrder
        // orders each group. Otherwise SortingOrder alone decides. OrderBy is stable, so jobs with
        // equal keys keep their source order.
        if (jWorldJobEventInfo["UseSortingRewardable"].AsBool)
        {
            jWorldJobInfos = jWorldJobInfos
                .OrderBy(j => Util.CheckWorldJobRewardEnabled(j["Index"].Value) ? 0 : 1)
                .ThenBy(j => j["SortingOrder"].AsInt)
                .ToList();
        }
        else
        {
            jWorldJobInfos = jWorldJobInfos
                .OrderBy(j => j["SortingOrder"].AsInt)
                .ToList();
        }


        // A job with a ShowConditionJobIndex stays out of the list until that other job has been
        // rewarded.
        jWorldJobInfos = jWorldJobInfos
            .Where(j => string.IsNullOrEmpty(j["ShowConditionJobIndex"].Value) ? true : Util.IsRewardedWorldJob(j["ShowConditionJobIndex"].Value))
            .ToList();

        // HideWhenComplete drops a job once its own reward has been taken.
        jWorldJobInfos = jWorldJobInfos
        .Where(j => j["HideWhenComplete"].AsBool ? !Util.IsRewardedWorldJob(j["Index"].Value) : true)
        .ToList();


        // In fixed slot mode, each job goes into the next slot in order. Jobs beyond the slot
        // count are skipped, but cnt keeps counting, so the completion row then has no free slot.
        // For example, 5 slots and 3 jobs fill slots 0 to 2 and put the completion row in slot 3.
        // With 6 jobs, cnt ends at 6 and no completion row is shown.
        if (CustomLayoutManager_WorldJobListItem == null && WorldJobListItemPrefabAttachers != null && WorldJobListItemPrefabAttachers.Count > 0)
        {
            int cnt = 0;
            foreach (JSONNode item in jWorldJobInfos)
            {
                if (cnt < WorldJobListItemPrefabAttachers.Count)
                {
                    var PrefabAttacher = WorldJobListItemPrefabAttachers[cnt];
                    PrefabAttacher.Get<WorldJobListItem>().Init(_worldJobEventIndex, item);

                }

                // Slots after the last one used are not reset here and keep whatever they showed
                // before.
                cnt++;
            }

            // A null job node is passed for the completion reward row. It is placed in the list
            // only when the event has CompleteRewards and no dedicated completion slot is
            // assigned.
            if (cnt < WorldJobListItemPrefabAttachers.Count && jWorldJobEventInfo["CompleteRewards"].AsArray.Count > 0 && CompleteRewardListItem_PrefabAttacher == null)
            {
                var PrefabAttacher = WorldJobListItemPrefabAttachers[cnt];
                PrefabAttacher.Get<WorldJobListItem>().Init(_worldJobEventIndex, null);
            }
        }
        else if (CustomLayoutManager_WorldJobListItem == null && WorldJobListItems != null && WorldJobListItems.Count > 0)
        {
            int cnt = 0;
            foreach (JSONNode item in jWorldJobInfos)
            {
                if (cnt < WorldJobListItems.Count)
                {
                    var worldJobListItem = WorldJobListItems[cnt];
                    worldJobListItem.Init(_worldJobEventIndex, item);

                }

                cnt++;
            }

            if (cnt < WorldJobListItems.Count && jWorldJobEventInfo["CompleteRewards"].AsArray.Count > 0 && CompleteRewardListItem_PrefabAttacher == null)
            {
                var worldJobListItem = WorldJobListItems[cnt];
                worldJobListItem.Init(_worldJobEventIndex, null);
            }
        }
        else
        {
            // Returns all pooled rows before requesting new ones, so repeated Init calls from the
            // data subscription do not stack duplicate rows.
            CustomLayoutManager_WorldJobListItem.ReleaseAll();
            foreach (JSONNode item in jWorldJobInfos)
            {
                WorldJobListItem myWorldJobListItem = CustomLayoutManager_WorldJobListItem.Get<WorldJobListItem>();
                myWorldJobListItem.Init(_worldJobEventIndex, item);
            }

            if (jWorldJobEventInfo["CompleteRewards"].AsArray.Count > 0 && CompleteRewardListItem_PrefabAttacher == null)
            {
                WorldJobListItem myWorldJobListItem = CustomLayoutManager_WorldJobListItem.Get<WorldJobListItem>();
                myWorldJobListItem.Init(_worldJobEventIndex, null);
            }
        }

        // When a dedicated completion slot is assigned, it receives the completion row instead of
        // the list.
        if (CompleteRewardListItem_PrefabAttacher != null && jWorldJobEventInfo["CompleteRewards"].AsArray.Count > 0)
        {
            CompleteRewardListItem_PrefabAttacher.Get<WorldJobListItem>().Init(_worldJobEventIndex, null);
        }

        if (ProgressImages != null && ProgressImages.Count > 0)
        {
            UpdateUI_ProgressBar();
        }

        if(TotalCount != null)
        {
            // Both keys are required. The number shown is the Count of the job named by
            // TotalCountJobIndex, or 0 when the account has no data for it. Otherwise a fixed
            // setup hint is written into the text.
            if(string.IsNullOrEmpty(jWorldJobEventInfo["TotalCountString"].Value) == false
                && string.IsNullOrEmpty(jWorldJobEventInfo["TotalCountJobIndex"].Value) == false)
            {
                JSONNode jWorldJobEventData2 = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetWorldJobEventDataByWorldJobInfoIndex(jWorldJobEventInfo["TotalCountJobIndex"].Value);
                int totalCount = jWorldJobEventData2 == null ? 0 : jWorldJobEventData2["Count"].AsInt;

                TotalCount.SetText(jWorldJobEventInfo["TotalCountString"].Value, totalCount);
            }
            else
            {
                //텍스트 작성
                TotalCount.SetText("TotalCount를 표시하려면 TotalCountString와 TotalCountJobIndex를 설정하세요.\n표시할 필요가 없으면 TotalCount를 Inspector에 연결을 끊어주세요.");
            }
        }

        if (CompletedWorldJobCount != null)
        {
            // Uses the unfiltered job list, so hidden jobs still count toward the total.
            List<JSONNode> jWorldJobInfos2 = GetWorldJobInfo();
            CompletedWorldJobCount.SetText("{WorldJobEvent_CompletedJobCount}", Util.GetCompletedWorldJobCount_ofWorldJobEvent(_worldJobEventIndex), jWorldJobInfos2.Count);
        }
    }

    public void _initWorldJobRankRewardItem()
    {
        // Init always calls this, so the rank reward layout manager and RankRewardPercents must be
        // set. Releasing first keeps repeated calls from adding duplicate rows.
        CustomLayoutManager_WorldJobRankRewardItem.ReleaseAll();

        for (int i = 0; i < RankRewardPercents.Length; i++)
        {
            WorldJobRankRewardItem worldJobRankRewardItem = CustomLayoutManager_WorldJobRankRewardItem.Get<WorldJobRankRewardItem>();
            worldJobRankRewardItem.Init(RankRewardPercents, i, _worldJobEventIndex);
        }
    }

    public override void Init(string timeEventId)
    {
        // The base class is initialised before the rows are built from its getters.
        base.Init(timeEventId);

        _initAll_ExceptWorldJobRankRewardItem();

        _initWorldJobRankRewardItem();
    }

    /// <summary>
    /// Image i shows job i of the unsorted, unfiltered GetWorldJobInfo list as one segment of a
    /// chained bar. Each segment runs from the previous job's target up to this job's target.
    /// </summary>
    private void UpdateUI_ProgressBar()
    {
        List<JSONNode> jWorldJobInfos = GetWorldJobInfo();

        int i = 0;
        int usedCount_accumulate = 0; // 진행도를 업데이트하기 위해 필요한, 해당 작업전 까지의 작업의 총 달성수.

        foreach (JSONNode jWorldJobInfo in jWorldJobInfos)
        {
            JSONNode jWorldJobEventData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetWorldJobEventDataByWorldJobInfoIndex(jWorldJobInfo["Index"].Value);

            int myCount = 0;
            int maxCount = 0;

            int totalCount = jWorldJobEventData == null ? 0 : jWorldJobEventData["Count"].AsInt;
            int usedCount = jWorldJobEventData == null ? 0 : jWorldJobEventData["UsedCount"].AsInt;

            // Looping jobs use LoopCount as the target. When LoopCount equals MaxCount the raw
            // Count is used; otherwise the part already used is subtracted.
            if (jWorldJobInfo["LoopCount"].AsInt > 0)
            {
                if (jWorldJobInfo["LoopCount"].AsInt == jWorldJobInfo["MaxCount"].AsInt)
                {
                    myCount = totalCount;
                    maxCount = jWorldJobInfo["LoopCount"].AsInt;
                }
                else
                {
                    myCount = totalCount - usedCount;
                    maxCount = jWorldJobInfo["LoopCount"].AsInt;
                }
            }
            else
            {
                myCount = totalCount;
                // Non-looping jobs target the first Counts threshold above UsedCount, or the last
                // threshold once all are used. For example, Counts [10,20,30] with UsedCount 10
                // gives maxCount 20.
                maxCount = jWorldJobInfo["Counts"].AsArray[jWorldJobInfo["Counts"].AsArray.Count - 1].AsInt;
                foreach (JSONNode item in jWorldJobInfo["Counts"].AsArray)
                {
                    int nRewardCount = item.AsInt;
                    int nUsedCount = jWorldJobEventData == null ? 0 : jWorldJobEventData["UsedCount"].AsInt;

                    if (nUsedCount < nRewardCount)
                    {
                        maxCount = nRewardCount;
                        break;
                    }
                }
            }

            if (i < ProgressImages.Count)
            {
                // Both values are shifted by the previous job's target. For example, a previous
                // target of 20 with myCount 25 and maxCount 30 gives 5 of 10, a fill of 0.5.
                var _myCount = (myCount - usedCount_accumulate);
                var _maxCount = (maxCount - usedCount_accumulate);

                // The clamp also covers a target at or below the previous one. _myCount then
                // equals _maxCount, so the fill is set to 1 and no division by zero happens.
                if (_myCount > _maxCount)
                    _myCount = _maxCount;

                ProgressImages[i].fillAmount = _myCount < _maxCount ? (float)(_myCount) / (float)(_maxCount) : 1;
            }

            // The next job's segment starts where this job's target ends, whether or not an image
            // exists for this job.
            usedCount_accumulate = maxCount;

            i++;
        }
    }
}
