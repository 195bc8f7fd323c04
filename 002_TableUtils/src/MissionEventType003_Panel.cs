/*
 * Shows a mission event's progress rows. While enabled, the panel reloads whenever the account's
 * mission event data stream fires. Sub-table 0 goes to a single repeatable reward item, and one
 * completion-reward row is filled per container from the first entry of the table named by the
 * event's CompleteInfoTable parameter. Each row reads the player's progress from keys built as the
 * row's Index plus "Count" or "UsedCount" and compares it with a cumulative threshold from the
 * Count array at its slot. Clicking a row either opens its quick-menu entry or sends a claim
 * request for that row's Index.
 */
using SimpleJSON;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType003_CompleteRewardItem : MonoBehaviour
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
	private int _slotInSubTableInfo;

	void Awake()
	{
		// Awake wires both buttons once, and the handlers read _subTableInfo and
		// _missionEventIndex at click time, so they act on whatever the latest Init stored.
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
				// The reply is not used here, and the row's display changes only when Init runs
				// again.
				HTTPNetworkManager.Instance.MissionEventType003_ReceiveCompleteReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
					.TakeUntilDestroy(this)
					.Subscribe(__ =>
					{
					});
			});
	}

	void OnEnable()
	{
	}

	public void Init(string missionEventIndex, JSONNode subTableInfo, int slot, JSONNode missionEventInfo)
	{
		this._missionEventIndex = missionEventIndex;
		this._subTableInfo = subTableInfo;
		this._slotInSubTableInfo = slot;

		string countStr = subTableInfo["Index"].Value + "Count";
		string usedCountStr = subTableInfo["Index"].Value + "UsedCount";
		// If either progress key is missing, the row returns early and keeps whatever it showed
		// before.
		if (!missionEventInfo.ContainsKey(countStr) || !missionEventInfo.ContainsKey(usedCountStr)) return;
		int currentCount = missionEventInfo[countStr].AsInt;
		int currentUsedCount = missionEventInfo[usedCountStr].AsInt;
		// Count[slot] is a cumulative total: with Count [5, 12, 20], slot 1 needs a count of 12.
		int maxUsedCount = subTableInfo["Count"][slot].AsInt;
		Desc.SetText(subTableInfo["Desc"][slot].Value);

		//Reward Icons
		{
			for (int i = 0; i < RewardIcons.Length; i++)
			{
				if (i < subTableInfo["Rewards"][slot].Count)
				{
					RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][slot][i]);
				}
				else
				{
					RewardIcons[i].SetActive(false);
				}
			}
		}

		//IsComplete
		Completed.SetActive(subTableInfo["ExtraRewards"].Count == 0 && !(currentUsedCount < maxUsedCount));

		// Completed, set just above, needs an empty ExtraRewards list and a used count at or past
		// this slot's threshold; the bar is then full, otherwise empty, with no partial fill.
		if (Progress != null) Progress.fillAmount = Completed.activeSelf ? 1 : 0;

		Count.SetText("{0}/{1}", Mathf.Min(currentCount, maxUsedCount), maxUsedCount);

		ShortCutButton.SetActive(!Completed.activeSelf && (_subTableInfo["QuickMenuIndex"].Count > 0) && currentCount < maxUsedCount);

		//ReceiveRewardButton
		int count1 = subTableInfo["Count"][slot].AsInt - (slot > 0 ? subTableInfo["Count"][(slot - 1)].AsInt : 0);
		// count1 is this slot's own step, Count[slot] minus Count[slot-1]. The claim is live only
		// when the count has reached the threshold and the used count equals the previous
		// threshold, so slots are claimed in order: with Count [5, 12, 20], slot 1 is claimable at
		// a count of 12 or more with a used count of exactly 5.
		ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
		ReceiveRewardButton.interactable = (currentCount >= maxUsedCount && (currentUsedCount == (maxUsedCount - count1)));
		ReceiveRewardEffect.SetActive(currentCount >= maxUsedCount && (currentUsedCount == (maxUsedCount - count1)));//特效
	}
}

public class MissionEventType003_Panel : MissionEventParentPanel
{
	public MissionEventType003_RewardItem MissionEventType003_RewardItem_;
	public CustomText CompleteRewardCount;
	public Transform[] CompleteRewardItemContainer;

	void OnEnable()
	{
		MyAccountInfo.Instance.MissionEventDatas
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Skips the reload until the event table resolves and an event id is set.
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
		if (missionEventInfo.Count == 0) return;

		MissionEventType003_RewardItem_.Init(missionEventTableInfo["Index"].Value, subTableInfo, missionEventInfo);

		//CompleteReward
		string completeInfoTable = missionEventTableInfo["Params"]["CompleteInfoTable"].Value;
		// Only the first entry of the named completion table is used, and each container index is
		// used as a slot into its Count, Desc and Rewards arrays.
		var completeInfoTableInfo = JSONManager.GetSJObject(completeInfoTable).GetValueByIndex(0);
		for (int i = 0; i < CompleteRewardItemContainer.Length; i++)
		{
			// Each container already holds its row among its children; the row is re-parented,
			// reset to the container's origin and unit scale, then shown.
			MissionEventType003_CompleteRewardItem item = CompleteRewardItemContainer[i].GetComponentInChildren<MissionEventType003_CompleteRewardItem>();
			item.Init(missionEventTableInfo["Index"].Value, completeInfoTableInfo, i, missionEventInfo);
			item.transform.SetParent(CompleteRewardItemContainer[i]);
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			item.SetActive(true);
		}

		{//Last Info
			string countStr = completeInfoTableInfo["Index"].Value + "Count";
			int currentCount = missionEventInfo[countStr].AsInt;
			// The header total is the threshold at the last container's slot, e.g. 20 for Count
			// [5, 12, 20] with three containers.
			CompleteRewardCount.SetText("{0}/{1}", currentCount, completeInfoTableInfo["Count"][CompleteRewardItemContainer.Length - 1].AsInt);
		}
	}
}
