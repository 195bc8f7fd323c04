/*
 * Draws one stepped reward row for the current round of a repeating mission event. Totals in the
 * event data keep growing across rounds, so the row first removes whole rounds. It then compares
 * the remainder with its slot's cumulative threshold and requires earlier slots to be claimed
 * first.
 */
using SimpleJSON;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType004_RewardItem : MonoBehaviour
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
				HTTPNetworkManager.Instance.MissionEventType004_ReceiveReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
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
		if (!missionEventInfo.ContainsKey(countStr) || !missionEventInfo.ContainsKey(usedCountStr)) return;
		int currentCount = missionEventInfo[countStr].AsInt;
		int currentUsedCount = missionEventInfo[usedCountStr].AsInt;
		int maxUsedCount = subTableInfo["Count"][slot].AsInt;
		int repeatCount = subTableInfo["RepeatCount"].AsInt;
		int lastUsedCount = subTableInfo["Count"].AsArray.GetAsList().Last().AsInt;
		// A round is the last threshold, and currentPage counts rounds already fully claimed.
		int currentPage = currentUsedCount / lastUsedCount;

		//Counts within the current round
		currentCount -= currentPage * lastUsedCount;
		currentUsedCount -= currentPage * lastUsedCount;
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
		Completed.SetActive(currentUsedCount >= maxUsedCount || repeatCount == currentPage);

		// Completed, set above, holds once this slot's threshold is claimed in the round, or once
		// the page equals RepeatCount, meaning every round is done; the text then shows the full
		// threshold.
		if (Progress != null) Progress.fillAmount = Completed.activeSelf ? 1 : 0;

		Count.SetText("{0}/{1}", Completed.activeSelf ? maxUsedCount : Mathf.Min(currentCount, maxUsedCount), maxUsedCount);

		ShortCutButton.SetActive(!Completed.activeSelf && (_subTableInfo["QuickMenuIndex"].Count > 0) && currentCount < maxUsedCount);

		//ReceiveRewardButton
		int slotCount = subTableInfo["Count"][slot].AsInt - (slot > 0 ? subTableInfo["Count"][slot - 1].AsInt : 0);
		// slotCount is this slot's step. With Count [3, 6, 10], slot 1 has threshold 6 and step 3,
		// so it is claimable at a round count of 6 or more with a round used count of exactly 3,
		// that is, right after slot 0.
		ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
		ReceiveRewardButton.interactable = (currentCount >= maxUsedCount && (currentUsedCount == (maxUsedCount - slotCount)));
		ReceiveRewardEffect.SetActive(currentCount >= maxUsedCount && (currentUsedCount == (maxUsedCount - slotCount)));
	}
}
