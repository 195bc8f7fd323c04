/*
 * Fills a job-event panel with job rows, progress-bar images and count labels from the account's
 * JSON job-event data. It rebuilds whenever that data changes. Awake caches the row slots and
 * progress images placed under the inspector containers. OnEnable subscribes to the data,
 * shortcut-button and token streams until the component is disabled. Init sorts and filters the
 * job infos, then fills rows through one of three paths: attacher slots, pre-placed JobListItems,
 * or rows created by CustomLayoutManager.
 */
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class JobEventSubPanel : JobEventSubPanelBase
{
	public CustomLayoutManager CustomLayoutManager;
	public PrefabAttacher CompleteRewardListItem_PrefabAttacher;

	public RectTransform ItemContainer;
	public RectTransform ProgressImageContainer;
	public CustomText TotalCount;
	public CustomText CompletedJobCount;
	public ExtendButton ShortCutButton;
	public CustomText EventToken;
	public string EventTokenStringKey;

	private List<PrefabAttacher> JobItemPrefabAttachers;
	private List<JobListItem> JobListItems;
	private List<Image> ProgressImages;


	protected override void Awake()
	{
		base.Awake();

		//check from Inspector
		if (ItemContainer != null)
		{
			JobItemPrefabAttachers = ItemContainer.GetComponentsInChildren<PrefabAttacher>().ToList();
		}
		// The null check on ItemContainer short-circuits, so the null JobItemPrefabAttachers list
		// is never read. Pre-placed JobListItems are only collected when no PrefabAttacher slots
		// exist.
		if (ItemContainer != null && JobItemPrefabAttachers.Count <= 0)
		{
			JobListItems = ItemContainer.GetComponentsInChildren<JobListItem>().ToList();
		}
		if (ProgressImageContainer != null)
		{
			ProgressImages = ProgressImageContainer.GetComponentsInChildren<Image>().ToList();
		}
	}

	private void OnEnable()
	{
		// Each emission of JobEventDatas re-runs Init with the last event id. It is skipped until
		// an id exists. TakeUntilDisable ends the subscription on disable, so each OnEnable
		// subscribes again.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.JobEventDatas.TakeUntilDisable(this).Subscribe(_ =>
		{
			if (GetJobEventInfo() == null || string.IsNullOrEmpty(_timeEventId)) return;
			Init(_timeEventId);
		}).AddTo(this);

		if (ShortCutButton != null)
		{
			ShortCutButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
			{
				var jobEventInfo = GetJobEventInfo();
				if (jobEventInfo == null) return;

				QuestInfoButton.ProcessQuickMenuInfo(jobEventInfo["QuickMenuIndex"]);
			});
		}

		if (EventToken != null)
		{
			// Writing the default back into the field means later enables reuse it.
			if (string.IsNullOrEmpty(EventTokenStringKey)) EventTokenStringKey = "{JobEventSubPanel_MyEventToken}";
			MonoBehaviourSingleton<MyAccountInfo>.Instance.EventToken.TakeUntilDisable(this).Subscribe(_ =>
				{
					EventToken.SetText(EventTokenStringKey, MonoBehaviourSingleton<MyAccountInfo>.Instance.EventToken.Value);
				});
		}
	}

	public override void Init(string timeEventId)
	{
		base.Init(timeEventId);

		JSONNode jEventData = GetJobEventData();
		// With empty event data, Init returns here and rows from a previous Init are left as they
		// were.
		if (jEventData.Count == 0) return;
		JSONNode jEventInfo = GetJobEventInfo();

		List<JSONNode> jJobInfos = GetJobInfo();

        // Rewardable jobs come first, then SortingOrder decides. For example, A(order 1, not
        // rewardable) and B(order 2, rewardable) give B, A. After sorting, jobs whose
        // ShowConditionJobIndex job is not yet rewarded are dropped, and so are rewarded jobs
        // flagged HideWhenComplete.
        if (jEventInfo["UseSortingRewardable"].AsBool)
        {
            // 보상 받은뒤 미수령 보상 숫자가 0인 항목도 보이는 이벤트에서는 보상을 수령할 수 있는 항목을 앞으로 위치 시킨다
            // 보상가능 - 초기값
            jJobInfos = jJobInfos
                .OrderBy(j => Util.CheckJobRewardEnabled(j["Index"].Value) ? 0 : 1)
                .ThenBy(j => j["SortingOrder"].AsInt)
                .ToList();
        }
        else
        {
            jJobInfos = jJobInfos.OrderBy(j => j["SortingOrder"].AsInt).ToList();
        }

		//ShowConditionJobIndex
		jJobInfos = jJobInfos.Where(j => string.IsNullOrEmpty(j["ShowConditionJobIndex"].Value)? true : Util.IsRewardedJob(j["ShowConditionJobIndex"].Value)).ToList();

		//HideWhenComplete
		jJobInfos = jJobInfos.Where(j => j["HideWhenComplete"].AsBool == false ? true : !Util.IsRewardedJob(j["Index"].Value)).ToList();

		//Init Item
		if (CustomLayoutManager == null
		    && JobItemPrefabAttachers != null && JobItemPrefabAttachers.Count > 0)
		{
			// count tracks visible rows, not jobs, and keeps growing past the slot count. A
			// ShowUntie job with Counts [5,10,20] takes three rows (arrayIdxForCounts 0, 1, 2).
			// With three slots, the next job gets no slot but count becomes 4.
			int count = 0;
			// 유저에게 노출되는 항목수는 JSON의 항목수와 CompleteRewards 유무에 따라 다를 수 있으니 체크
			foreach (var jJobInfo in jJobInfos)
			{
				if (jJobInfo["ShowUntie"].AsBool == true && jJobInfo["Counts"].Count > 0)
				{
					for (int i = 0; i < jJobInfo["Counts"].Count; i++)
					{
						//JobListItem을 갯수만큼 만들기
						if (count < JobItemPrefabAttachers.Count)
						{
							var jobListItem_PrefabAttacher = JobItemPrefabAttachers[count];
							jobListItem_PrefabAttacher.Get<JobListItem>().Init(_jobEventIndex, jJobInfo, arrayIdxForCounts: i);
						}
						count++;
					}
				}
				else
				{
					if (count < JobItemPrefabAttachers.Count)
					{
						var jobListItem_PrefabAttacher = JobItemPrefabAttachers[count];
						jobListItem_PrefabAttacher.Get<JobListItem>().Init(_jobEventIndex, jJobInfo);
					}
					count++;
				}
			}
			// 보상받음 유지 기간이 남아있고 마지막 항목에 CompleteRewards 표시영역이 필요한 경우 사용한다 (템플릿과 ProgressImages 에 대응)
			if (count < JobItemPrefabAttachers.Count && jEventInfo["CompleteRewards"].AsArray.Count > 0
			    && CompleteRewardListItem_PrefabAttacher == null)
			{
				// The slot right after the last job row is initialised with null job info to show
				// CompleteRewards. This only happens when a slot remains and no separate
				// CompleteRewards attacher is set.
				var jobListItem_PrefabAttacher = JobItemPrefabAttachers[count];
				jobListItem_PrefabAttacher.Get<JobListItem>().Init(_jobEventIndex, null);
			}
		}
		else if (CustomLayoutManager == null
			     && JobListItems != null && JobListItems.Count > 0)
		{
			// Same row counting as the attacher path, applied to JobListItems already placed in
			// the container.
			int count = 0;
			// 유저에게 노출되는 항목수는 JSON의 항목수와 CompleteRewards 유무에 따라 다를 수 있으니 체크
			foreach (var jJobInfo in jJobInfos)
			{
				if (jJobInfo["ShowUntie"].AsBool == true && jJobInfo["Counts"].Count > 0)
				{
					for (int i = 0; i < jJobInfo["Counts"].Count; i++)
					{
						//JobListItem을 갯수만큼 만들기
						if (count < JobListItems.Count)
						{
							var jobListItem = JobListItems[count];
							jobListItem.Init(_jobEventIndex, jJobInfo, arrayIdxForCounts: i);
						}
						count++;
					}
				}
				else
				{
					if (count < JobListItems.Count)
					{
						var jobListItem = JobListItems[count];
						jobListItem.Init(_jobEventIndex, jJobInfo);
					}
					count++;
				}
			}
			// 보상받음 유지 기간이 남아있고 마지막 항목에 CompleteRewards 표시영역이 필요한 경우 사용한다 (템플릿과 ProgressImages 에 대응)
			if (count < JobListItems.Count && jEventInfo["CompleteRewards"].AsArray.Count > 0
			    && CompleteRewardListItem_PrefabAttacher == null)
			{
				var jobListItem = JobListItems[count];
				jobListItem.Init(_jobEventIndex, null);
			}
		}
		else
		{
			//Init
			CustomLayoutManager.ReleaseAll();
			// The layout is released first so rows from a previous Init do not pile up. Rows are
			// then created one per visible row, with no slot limit.
			foreach (var jJobInfo in jJobInfos)
			{
				if (jJobInfo["ShowUntie"].AsBool == true && jJobInfo["Counts"].Count > 0)
				{
					for (int i = 0; i < jJobInfo["Counts"].Count; i++)
					{
						//JobListItem을 갯수만큼 만들기
						var JobListItem = CustomLayoutManager.Get<JobListItem>(createNew: true);

						JobListItem.Init(_jobEventIndex, jJobInfo, arrayIdxForCounts: i);
					}
				}
				else
				{
					//JobListItem을 갯수만큼 만들기
					var JobListItem = CustomLayoutManager.Get<JobListItem>(createNew: true);

					JobListItem.Init(_jobEventIndex, jJobInfo);
				}
			}
			// 보상받음 유지 기간이 남아있고 마지막 항목에 CompleteRewards 표시영역이 필요한 경우 사용한다 (템플릿과 ProgressImages 에 대응)
			if (jEventInfo["CompleteRewards"].AsArray.Count > 0
				&& CompleteRewardListItem_PrefabAttacher == null)
			{
				//JobListItem을 갯수만큼 만들기
				var JobListItem = CustomLayoutManager.Get<JobListItem>(createNew: true);

				JobListItem.Init(_jobEventIndex, null);
			}
		}
		// 보상받음 유지 기간이 남아있는 경우 분리된 Prefab에 추가로 표시함(템플릿과 ProgressImages には非対応)
		if (CompleteRewardListItem_PrefabAttacher != null && jEventInfo["CompleteRewards"].AsArray.Count > 0)
		{
			// With a separate attacher, CompleteRewards is shown there instead of as an extra row
			// in the list.
			CompleteRewardListItem_PrefabAttacher.Get<JobListItem>().Init(_jobEventIndex, null);
		}

		if (ProgressImages != null && ProgressImages.Count > 0)
		{
			// The bar reads GetJobInfo in its own order, unsorted and unfiltered, so bar segments
			// do not follow the visible row order.
			UpdateUI_ProgressBar();
		}

		if (TotalCount != null)
		{
			if (!string.IsNullOrEmpty(jEventInfo["TotalCountString"].Value)
			    && !string.IsNullOrEmpty(jEventInfo["TotalCountJobIndex"].Value))
			{
				var jEventData_TotalCountJob = MyAccountInfo.Instance.GetJobEventDataByJobInfoIndex(jEventInfo["TotalCountJobIndex"].Value);
				// A job with no account data counts as 0.
				var count = jEventData_TotalCountJob == null ? 0 : jEventData_TotalCountJob["Count"].AsInt;
				TotalCount.SetText(jEventInfo["TotalCountString"].Value, count);
			}
			else
			{
				// Without both config keys, a setup notice is shown in place of the count.
				TotalCount.SetText("TotalCount를 표시하려면 TotalCountString와 TotalCountJobIndex를 설정하세요.\n표시할 필요가 없으면 TotalCount를 Inspector에 연결을 끊어주세요.");
			}
		}

		if (CompletedJobCount != null)
		{
			var jJobInfo = GetJobInfo();
			// The total is the full job-info count, including jobs hidden by the filters in Init.
			CompletedJobCount.SetText("{JobEvent_CompletedJobCount}", Util.GetCompletedJobCount_ofJobEvent(_jobEventIndex), jJobInfo.Count);
		}
	}

	/// <summary>
	/// Each bar image is one segment spanning from the previous job's request count to this job's.
	/// minCounts carries that boundary forward.
	/// </summary>
	private void UpdateUI_ProgressBar()
	{
		var jJobInfos = GetJobInfo();
		int barIdx = 0;
		int minCounts = 0;

		foreach (var jJobInfo in jJobInfos)
		{
			var jEventData_JobInfo = MyAccountInfo.Instance.GetJobEventDataByJobInfoIndex(jJobInfo["Index"].Value);

			int current_ProgressCount = 0;
			int current_RequestCount = 0;

			int current_Count = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["Count"].AsInt;
			int current_UsedCount = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["UsedCount"].AsInt;

			if (jJobInfo["LoopCount"].AsInt > 0)
			{
				// When LoopCount equals MaxCount, progress is the raw Count. Otherwise UsedCount
				// is subtracted, so progress restarts after each use.
				if (jJobInfo["LoopCount"].AsInt == jJobInfo["MaxCount"].AsInt)
				{
					//LoopCount만큼 반복형

					current_ProgressCount = current_Count;
					current_RequestCount = jJobInfo["LoopCount"].AsInt;
				}
				else
				{
					//LoopCount만큼 반복
					current_ProgressCount = current_Count - current_UsedCount;
					current_RequestCount = jJobInfo["LoopCount"].AsInt;
				}
			}
			else
			{
				current_ProgressCount = current_Count;

				//Counts반복형
				current_RequestCount = jJobInfo["Counts"].AsArray[jJobInfo["Counts"].AsArray.Count - 1].AsInt;

				foreach (var jConunt in jJobInfo["Counts"].AsArray)
				{
					var countOfQuest = jConunt.AsInt;

					var currCount = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["UsedCount"].AsInt;

					if (currCount < countOfQuest)
					{
						current_RequestCount = countOfQuest;
						break;
					}
				}
			}

			//ProgressBar
			if (barIdx < ProgressImages.Count)
			{
				// Example: job 1 has request 10 and progress 7, so fill is 0.7. Job 2 then starts
				// at 10; with request 30 and progress 25, value is 15 of 20, so fill is 0.75.
				int value = current_ProgressCount - minCounts;
				int maxValue = current_RequestCount - minCounts;

				if (value > maxValue) value = maxValue;

				// When maxValue is 0 and value is 0, the ">=" check gives a full bar instead of
				// dividing by zero.
				ProgressImages[barIdx].fillAmount = value >= maxValue ? 1 : (float)value / (float)maxValue;
			}

			// The boundary advances even when there is no image left for this job.
			minCounts = current_RequestCount;

			barIdx++;
		}
	}
}
