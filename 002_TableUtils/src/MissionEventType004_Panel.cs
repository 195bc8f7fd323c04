/*
 * Shows a stepped mission event that can repeat in rounds. A completion-reward item tracks the
 * next threshold of a separate completion table, and one reward row per container tracks sub-table
 * 0, whose Count array holds cumulative thresholds for one round. While enabled, the panel reloads
 * whenever the account's mission event data stream fires. Rounds are derived by dividing the used
 * count by the last threshold, and both the header and each row use this to show progress within
 * the current round.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType004_Panel : MissionEventParentPanel
{
	public MissionEventType004_CompleteRewardItem MissionEventType004_CompleteRewardItem_;
	public Transform[] RewardItemContainer;
	public CustomText RepeatCountText;
	public CustomText UsedCountText;

	void OnEnable()
	{
		MyAccountInfo.Instance.MissionEventDatas
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				if (GetMissionEventTableInfo() == null || string.IsNullOrEmpty(_timeEventId)) return;
				Init(_timeEventId);
			})
			.AddTo(this);
	}

	public override void Init(string timeEventId)
	{
		base.Init(timeEventId);

		var missionEventTableInfo = GetMissionEventTableInfo();
		var subTableInfo = GetMissionEventSubTableInfo(0);
		var missionEventInfo = GetMissionEventInfo();
		// Empty event data leaves everything as it was.
		if (missionEventInfo.Count == 0) return;

		//CompleteReward
		string completeInfoTable = missionEventTableInfo["Params"]["CompleteInfoTable"].Value;
		var completeInfoTableInfo = JSONManager.GetSJObject(completeInfoTable).GetValueByIndex(0);
		MissionEventType004_CompleteRewardItem_.Init(missionEventTableInfo["Index"].Value, completeInfoTableInfo, missionEventInfo);

		string countStr = subTableInfo["Index"].Value + "Count";
		string usedCountStr = subTableInfo["Index"].Value + "UsedCount";
		int currentCount = missionEventInfo[countStr].AsInt;
		int currentUsedCount = missionEventInfo[usedCountStr].AsInt;
		int repeatCount = subTableInfo["RepeatCount"].AsInt;
		// The last threshold is the size of one round; with Count [3, 6, 10] and a used count of
		// 23, currentPage is 2 completed rounds.
		int lastUsedCount = subTableInfo["Count"].AsArray.GetAsList().Last().AsInt;
		int currentPage = currentUsedCount / lastUsedCount;
		// A single-round event hides the round text; otherwise each text object's own name serves
		// as the format string for its values.
		if (repeatCount <= 1) RepeatCountText.SetText("");
		else RepeatCountText.SetText(RepeatCountText.name, currentPage, repeatCount);
		UsedCountText.SetText(UsedCountText.name, currentCount);

		// Container i maps to slot i of the sub-table's Count, Desc and Rewards arrays.
		for (int i = 0; i < RewardItemContainer.Length; i++)
		{
			MissionEventType004_RewardItem item = RewardItemContainer[i].GetComponentInChildren<MissionEventType004_RewardItem>();
			item.Init(missionEventTableInfo["Index"].Value, subTableInfo, i, missionEventInfo);
			item.transform.SetParent(RewardItemContainer[i]);
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			item.SetActive(true);
		}
	}
}

public class MissionEventType004_CompleteRewardItem : MonoBehaviour
{
	public CustomText Desc;
	public Image Progress;
	public CustomText Count;
	public PropertyIcon[] RewardIcons;
	public ExtendButton ShortCutButton;//任務在畫面外
	public ExtendButton ReceiveRewardButton;//領獎
	public GameObject ReceiveRewardEffect;
	public GameObject Completed;

	private string _missionEventIndex;
	private JSONNode _subTableInfo;

	void Awake()
	{
		// Buttons read the fields stored by the latest Init, so clicks act on the current table
		// entry.
		ShortCutButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				QuestInfoButton.ProcessQuickMenuInfo(_subTableInfo["QuickMenuIndex"]);
			});

		ReceiveRewardButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				HTTPNetworkManager.Instance.MissionEventType004_ReceiveCompleteReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
					.TakeUntilDestroy(this)
					.Subscribe(__ =>
					{
					});
			});
	}

	void OnEnable()
	{
	}

	public void Init(string missionEventIndex, JSONNode subTableInfo, JSONNode missionEventInfo)
	{
		this._missionEventIndex = missionEventIndex;
		this._subTableInfo = subTableInfo;

		string countStr = subTableInfo["Index"].Value + "Count";
		string usedCountStr = subTableInfo["Index"].Value + "UsedCount";
		if (!missionEventInfo.ContainsKey(countStr) || !missionEventInfo.ContainsKey(usedCountStr)) return;
		int currentCount = missionEventInfo[countStr].AsInt;
		int currentUsedCount = missionEventInfo[usedCountStr].AsInt;

		// Here maxUsedCount is the number of thresholds, not a threshold, and repeatUsedCount is
		// the final threshold.
		int maxUsedCount = subTableInfo["Count"].Count;
		int repeatUsedCount = subTableInfo["Count"][maxUsedCount - 1].AsInt;

		// For an ascending Count array, this keeps every threshold above the used count, and the
		// first is the next one to claim. Example: Count [5, 15, 30] with used 5 gives [15, 30],
		// so the target is 15 at slot 1. When none is left, the last threshold and last slot are
		// used.
		List<JSONNode> likelyUsedCountList = subTableInfo["Count"].AsArray.GetAsList().SkipWhile(v => v.AsInt <= currentUsedCount).TakeWhile(v => v.AsInt > currentUsedCount).ToList();
		int canReceiveRewardCount = (likelyUsedCountList.Count > 0) ? likelyUsedCountList[0].AsInt : repeatUsedCount;

		int slotForNewUsedCount = (likelyUsedCountList.Count > 0) ? subTableInfo["Count"].AsArray.GetAsList().FindIndex(v => v.AsInt == canReceiveRewardCount) : maxUsedCount - 1;

		//Reward Icons
		{
			// Icons show the rewards of the target slot; extra icons are hidden.
			for (int i = 0; i < RewardIcons.Length; i++)
			{
				if (i < subTableInfo["Rewards"][slotForNewUsedCount].Count)
				{
					RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][slotForNewUsedCount][i]);
				}
				else
				{
					RewardIcons[i].SetActive(false);
				}
			}
		}

		//IsComplete
		Completed.SetActive(currentUsedCount == repeatUsedCount);

		// Completed, set above, means the last threshold is claimed. Otherwise the bar is count
		// over the next target, e.g. 9 of 15 gives 0.6, and the text shows 9/15.
		if (Progress != null) Progress.fillAmount = Completed.activeSelf ? 1 : (float)currentCount / (float)canReceiveRewardCount;

		Count.SetText("{0}/{1}", Completed.activeSelf ? canReceiveRewardCount : currentCount, canReceiveRewardCount);

		// Below the target, the shortcut appears if a quick-menu entry exists; otherwise the claim
		// button shows, and it is live once the count reaches the target.
		ShortCutButton.SetActive(!Completed.activeSelf && (_subTableInfo["QuickMenuIndex"].Count > 0) && currentCount < canReceiveRewardCount);//Can't click & should show ShortCutButton

		//ReceiveRewardButton
		ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
		ReceiveRewardButton.interactable = (!Completed.activeSelf && ((currentCount >= canReceiveRewardCount)));
		ReceiveRewardEffect.SetActive(!Completed.activeSelf && ((currentCount >= canReceiveRewardCount)));
	}
}
