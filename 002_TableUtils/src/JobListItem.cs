/*
 * Shows one row of a job-event list. Init fills the row from a job table row, or from null, which
 * stands for the event's overall complete reward. For a job row it works out the current and
 * target counts in one of three modes: LoopCount, ShowUntie (one row per Counts step, picked by
 * arrayIdxForCounts) or plain Counts. From those counts it sets the progress bar, the completed
 * mark, the step pips and which button shows. Awake wires the buttons once. The receive button
 * sends a complete-reward request or a per-job reward request, depending on whether _jobInfo is
 * null.
 */
using SimpleJSON;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class JobListItem : CustomLayoutItem
{
	[System.Serializable]
	public struct LoopProgress
	{
		public GameObject Container;
		public GameObject Incompletion;
	}
	/// <summary>
	/// Step pips. Each pip's Incompletion object shows while that step has not been reached.
	/// </summary>
	public LoopProgress[] LoopProgresses;

	public CustomText LoopCountText;
	public CustomText Name;
	public Image Progress;
	public CustomText Count;
	public PropertyIcon[] RewardIcons;

	public ExtendButton ShortCutButton;
	public ExtendButton ReceiveRewardButton;
	public GameObject ReceiveRewardEffect;
	public GameObject Completed;


	private string _jobEventIndex;
	private JSONNode _jobInfo;

	// 화면에 표시되는 값에 대응하는 요청 숫자와 진행도
	// 단순요청방식은 최대치로의 진행도
	// 연단계요청방식은 다음레벨로의 진행도(LoopCount내부에만 표시)
	// 연단계요청방식에서 레벨업 누적치와 필요치는 _current***ProgressCount***를 사용하여 계산된 진행도.
	private int _currentCount;
	/// <summary>
	/// UsedCount from the account data. It picks the next Counts threshold and decides completion.
	/// </summary>
	private int _currentUsedCount;
	private int _currentProgressCount;
	private int _currentRequestCount;
	/// <summary>
	/// In LoopCount mode this is used plus loop size, e.g. used 20, loop 10 gives 30. In the other
	/// modes it equals the request count.
	/// </summary>
	private int _currentAccumulateRequestCount;

	private int _maxCountOfJobInfo;
	private int _changeRewardCount;


	private void Awake()
	{
		//Shortcut Button
		ShortCutButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// Complete-reward rows have no job info, and Init hides their shortcut button.
			if (_jobInfo == null) return;

			QuestInfoButton.ProcessQuickMenuInfo(_jobInfo["QuickMenuIndex"]);
		});

		//ReceiveReward Button
		ReceiveRewardButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// A null _jobInfo marks the complete-reward row, so only the event index is sent.
			if (_jobInfo == null)
			{
				// JobInfo에 대응하지 않는 JobEventData를 요청 (complete_reward)

				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.JobEvent_ReceiveCompleteReward_AsObservable(_jobEventIndex)
					.TakeUntilDestroy(this).Subscribe(__ =>
					{
					});
			}
			else
			{
				// Responses are not handled here. Each subscription ends when the row is
				// destroyed.
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.JobEvent_ReceiveReward_AsObservable(_jobEventIndex, _jobInfo["Index"].Value)
					.TakeUntilDestroy(this).Subscribe(__ =>
					{
					});
			}
		});
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// arrayIdxForCounts stays -1 except for ShowUntie step rows, where it selects the Counts and
	/// Rewards entry.
	/// </summary>
	public void Init(string jobEventIndex, JSONNode jJobInfo, int arrayIdxForCounts = -1)
	{
		_jobEventIndex = jobEventIndex;
		_jobInfo = jJobInfo;

		// Every counter is reset, so a reused row keeps nothing from its previous job.
		_currentCount = 0;
		_currentUsedCount = 0;
		_currentProgressCount = 0;
		_currentRequestCount = 0;
		_currentAccumulateRequestCount = 0;
		_maxCountOfJobInfo = 0;
		_changeRewardCount = 0;

		// 보상받음 유지 기간이 남아있는 경우 분리된 Prefab에 추가로 표시함(템플릿과 ProgressImages には非対応)
		// 특별한 JobInfo에 묶여있지 않음. 항상 과제완료등으로 보상 가능한 상태라는 것을 전제함.
		if (_jobInfo == null)
		{
			var jEventInfo = TableUtils.Tables.JobEventInfo.Get(jobEventIndex);
			var jJobInfos = TableUtils.Tables.JobInfo.GetByJobEventIndex(jobEventIndex);

			// Icons past the number of CompleteRewards are hidden.
			for (int i = 0; i < RewardIcons.Length; i++)
			{
				if (i < jEventInfo["CompleteRewards"].Count)
				{
					RewardIcons[i].InitByRewardJSON(jEventInfo["CompleteRewards"][i]);
				}
				else
				{
					RewardIcons[i].SetActive(false);
				}
			}

			 // 연단계달성형 보상의 경우에 CompleteReward가 반복 계산이 되지 않으므로 숨긴다.
			if (LoopCountText != null)
				LoopCountText.SetActive(false);

			foreach (var loopProgress in this.LoopProgresses)
				loopProgress.Container.SetActive(false);

            Name.SetText("{JobEventReward_CompleteReward_Name}");

            // 숨김인 경우에 _current~Count에 전체 횟수를 다둠
            // 연단계달성형 숨김은 지원하지 않음
            Util.GetTotalRewardedJobUnitCount_ofJobEvent(jobEventIndex, out _currentCount, out _currentRequestCount);

			ShortCutButton.SetActive(false);

			var jEventData = MyAccountInfo.Instance.JobEventDatas.Value[jobEventIndex];

            // 잡 이벤트 루트 보상을 이미 받았다면 완료 표시
			if (jEventData["CompleteRewarded"].AsBool)
			{
				Completed.SetActive(true);
				ReceiveRewardButton.SetActive(false);
			}
			else
			{
				Completed.SetActive(false);
				ReceiveRewardButton.SetActive(true);
				// The button is enabled only once the total is reached, e.g. 7/10 leaves it
				// disabled.
				ReceiveRewardButton.interactable = _currentCount >= _currentRequestCount;
				ReceiveRewardEffect.SetActive(ReceiveRewardButton.interactable);
			}

			if (Progress != null)
			{
				Progress.fillAmount = Completed.activeSelf ? 1 : (float) _currentCount / (float) _currentRequestCount;
			}

			if (Count != null)
			{
                Count.SetText(string.Format("{0}/{1}", _currentCount, _currentRequestCount));

				if (Completed.activeSelf)
				{
					Count.SetAlpha(0.5f);
				}
				else
				{
					Count.SetAlpha(1f);
				}
			}
		}
		else
		{
            // _jobInfo에 연결된 JobEventData를 캐싱해 현재 건수에 관한 정보를 얻음
			var jEventData_JobInfo = MyAccountInfo.Instance.GetJobEventDataByJobInfoIndex(_jobInfo["Index"].Value);

			_currentCount = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["Count"].AsInt;
			_currentUsedCount = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["UsedCount"].AsInt;
            // 사용건수
            // 은닉중일 때 숨김요청보상의 숨김을 아직 수령하지 않은 경우이므로 UncompletedUsedCount와는 다를 수 있음

			_maxCountOfJobInfo = _jobInfo["MaxCount"].AsInt;
			_changeRewardCount = _jobInfo["ChangeRewardCount"].AsInt;

			var showCompleted = false;

			if (jJobInfo["LoopCount"].AsInt > 0) // LoopCount 방식
			{
				// Example: Count 13, UsedCount 10, LoopCount 5 gives progress 3/5 and an
				// accumulated target of 15.
				_currentProgressCount = _currentCount - _currentUsedCount;
				_currentRequestCount = jJobInfo["LoopCount"].AsInt;
				_currentAccumulateRequestCount = _currentUsedCount + jJobInfo["LoopCount"].AsInt;

				Name.SetText(jJobInfo["Name"].Value);
			}
			else
			{
				// Step 0 always counts as unlocked. Step i needs UsedCount to reach Counts[i-1],
				// e.g. Counts [5,10,20], step 2, used 10 sets showCompleted true.
				if (jJobInfo["ShowUntie"].AsBool == true) // ShowUntie방식
				{
					if (arrayIdxForCounts == 0) {
						showCompleted = true;
					}
                    else {
						var prevRequestCount = jJobInfo["Counts"].AsArray[arrayIdxForCounts - 1].AsInt;
						showCompleted = _currentUsedCount >= prevRequestCount;
					}

					_currentProgressCount = _currentCount;
                    // 현재수령표시는 1에서 시작하므로 배열값은 -1
					_currentRequestCount = arrayIdxForCounts < jJobInfo["Counts"].Count ? jJobInfo["Counts"].AsArray[arrayIdxForCounts].AsInt : 0;
					_currentAccumulateRequestCount = _currentRequestCount;
				}
				else // Counts방식
				{
					_currentProgressCount = _currentCount;
					// Starts from the last threshold, then takes the first one above UsedCount.
					// With Counts [5,10,20], used 5 gives 10, while used 20 keeps 20.
					_currentRequestCount = jJobInfo["Counts"].AsArray[jJobInfo["Counts"].AsArray.Count - 1].AsInt;

					foreach (var jConunt in jJobInfo["Counts"].AsArray)
					{
						var countOfQuest = jConunt.AsInt;

						var currCount = jEventData_JobInfo == null ? 0 : jEventData_JobInfo["UsedCount"].AsInt;

						if (currCount < countOfQuest)
						{
							_currentRequestCount = countOfQuest;
							break;
						}
					}

					_currentAccumulateRequestCount = _currentRequestCount;
				}

				// The target count is passed as a format argument for the name.
				Name.SetText(jJobInfo["Name"].Value, _currentRequestCount);
			}

			//RewardIcon
			for (int i = 0; i < RewardIcons.Length; i++)
			{
				//본체
				var jRewardInfo = GetRewardInfo(i, arrayIdxForCounts);

				if (jRewardInfo == null)
				{
					RewardIcons[i].SetActive(false);
	   			}
                else
                {
                    RewardIcons[i].InitByRewardJSON(jRewardInfo);
                }
			}

			//Complete
			var isTheJobCompleted = false;
			// ShowUntie rows are complete once UsedCount reaches their own step. Other rows are
			// complete only when MaxCount is nonzero and has been reached, so MaxCount 0 never
			// completes.
			if (jJobInfo["ShowUntie"].AsBool == true)
			{
				isTheJobCompleted = _currentUsedCount >= _currentRequestCount;
			}
			else
			{
				isTheJobCompleted = _maxCountOfJobInfo == 0 || _currentUsedCount < _maxCountOfJobInfo ? false : true;
			}

			// 현재 수령표시가 아직 수령하지 않은 경우 true, 당일에 수령하고 완료 처리가 호출되기까지 약간의 타임 래그가 발생하므로 체크해야 함
			Completed.SetActive(isTheJobCompleted);

            if (Progress != null)
            {
                // The bar is full when the row is complete or progress overshoots the target.
                Progress.fillAmount = Completed.activeSelf || _currentProgressCount > _currentRequestCount ? 1f : (float)_currentProgressCount / (float)_currentRequestCount;
            }

			if (Count != null)
			{
                Count.SetText(string.Format("{0}/{1}", _currentProgressCount, _currentRequestCount));

				if (Completed.activeSelf)
				{
					Count.SetAlpha(0.5f);
				}
				else
				{
					Count.SetAlpha(1f);
				}
			}

			// Loop Count
			var current = 0;
			var max = 0;

            if (LoopCountText != null)
            {
                if (jJobInfo["LoopCount"].AsInt > 0 && jJobInfo["MaxCount"].AsInt > jJobInfo["LoopCount"].AsInt) // 무한으로 혼자서 반복하는 경우
                {
                    // Example: MaxCount 50, LoopCount 10, used 23 shows 2/5.
                    current = _currentUsedCount / jJobInfo["LoopCount"].AsInt;
                    max = jJobInfo["MaxCount"].AsInt / jJobInfo["LoopCount"].AsInt;
                }
                else if (jJobInfo["Counts"].Count > 1) // 元請けバナーの場合
                {
                    // j counts thresholds at or below UsedCount, e.g. Counts [5,10,20] with used
                    // 10 stops at j=2, shown as 2/3.
                    int j = 0;
                    for (j = 0; j < jJobInfo["Counts"].Count; j++)
                    {
                        if (jJobInfo["Counts"][j].AsInt > _currentUsedCount) break;
                    }
                    current = j; // 本来は一つ低いが早取り判定のためそのまま使用
                    max = jJobInfo["Counts"].Count;
                }

                // 마지막 완료의 경우 마지막 단계의 완료 처리가 호출되지 않으면 5/5가 표시됩니다.
                if (max > 0)
                {
                    LoopCountText.SetText("{JobEventItem_LoopCount}", current, max);

                    LoopCountText.SetActive(true);

                    for (var i = 0; i < this.LoopProgresses.Length; ++i)
                    {
                        this.LoopProgresses[i].Container.SetActive(true);
                        // Pip i shows as incomplete when i+1 > current, so with current 2 the
                        // first two pips are done.
                        this.LoopProgresses[i].Incompletion.SetActive((i + 1 > current));
                    }
                }
                else
                {
                    LoopCountText.SetActive(false);
                }
            }

			// 자동 수령하는 과제는 바로가기 버튼이나 수령 버튼을 표시하지 않는다
			if (jJobInfo["AutoComplete"].AsBool == true)
			{
				// Auto-completing jobs never show the receive button, only the shortcut while
				// incomplete.
				ShortCutButton.SetActive(!Completed.activeSelf && _jobInfo["QuickMenuIndex"].Count > 0);
				ReceiveRewardButton.SetActive(false);
			}
			else
			{
				// The shortcut shows only while the target is unmet and a quick menu exists. The
				// receive button takes its place otherwise, unless the row is complete.
				ShortCutButton.SetActive(!Completed.activeSelf && _jobInfo["QuickMenuIndex"].Count > 0 && _currentProgressCount < _currentRequestCount);
				ReceiveRewardButton.SetActive(!ShortCutButton.IsActive() && !Completed.activeSelf);

				// Once the target is met the button is enabled. Step rows also require
				// showCompleted, so a later step stays locked until earlier steps are used.
				if (!Completed.activeSelf && _currentProgressCount >= _currentRequestCount)
				{
                    // upカウントにより活性状態の設定
					if (arrayIdxForCounts == -1)
					{
						ReceiveRewardButton.interactable = true;
					}
					else
					{
						ReceiveRewardButton.interactable = showCompleted;
					}
				}
				else
				{
					ReceiveRewardButton.interactable = false;
				}

				ReceiveRewardEffect.SetActive(ReceiveRewardButton.interactable);
			}
		}
	}


	/// <summary>
	/// Picks the reward for one icon slot. In LoopCount mode it takes Rewards[0] until UsedCount
	/// reaches ChangeRewardCount, then switches to the flat ExtraRewards list. Returns null when
	/// the slot is past the list, so the icon is hidden.
	/// </summary>
	private JSONNode GetRewardInfo(int iconIdx, int arrayIdxForCounts)
	{
		if (_jobInfo["LoopCount"].AsInt > 0) // LoopCount 방식
		{
			if (_changeRewardCount <= 0 ||                                 // 보상 리스트 교체를 설정하지 않은 경우
				_jobInfo["ExtraRewards"].Count == 0 ||                     // 추가 보상 테이블의 설정이 없는 경우
				_currentUsedCount < _changeRewardCount)                    // 보상리스트교체 이전의 보상리스트
			{
				// 위 조건에 해당하지 않는 경우 기본 보상 배열을 사용
				if (_jobInfo["Rewards"][0].AsArray.Count > iconIdx)
				{
					return _jobInfo["Rewards"][0].AsArray[iconIdx];
				}
				return null;
			}
			else
			{
				if (_jobInfo["ExtraRewards"].Count > iconIdx)
				{
					return _jobInfo["ExtraRewards"][iconIdx];
				}
				return null;
			}
		}
		else if (arrayIdxForCounts == -1)
		{
			// Finds the Counts entry equal to the current target and uses the Rewards list at the
			// same position, e.g. target 10 in [5,10,20] uses Rewards[1]. No match returns null.
			for (var i = 0; i < _jobInfo["Counts"].Count; i++)
			{
				if (_jobInfo["Counts"][i].AsInt == _currentRequestCount)
				{
					if (_jobInfo["Rewards"][i].Count > iconIdx)
						return _jobInfo["Rewards"][i][iconIdx];
					else
						return null;
				}
			}
		}
		else
		{
			// Step rows index Rewards directly by their step.
			return _jobInfo["Rewards"][arrayIdxForCounts][iconIdx];
		}

		return null;
	}
}
