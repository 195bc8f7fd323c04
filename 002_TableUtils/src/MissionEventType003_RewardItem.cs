/*
 * Draws one repeatable mission reward: every Count units of progress earn one claim, up to
 * RewardLimitCount claims, and the row shows how many claims are waiting. Progress comes from the
 * Index+"Count" and Index+"UsedCount" keys of the event data, and the claim button sends a receive
 * request for the row's Index.
 */
using SimpleJSON;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType003_RewardItem : MonoBehaviour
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
				HTTPNetworkManager.Instance.MissionEventType003_ReceiveReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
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
		// Progress not yet spent on claims.
		int canReceiveCount = currentCount - currentUsedCount;

		int maxUsedCount = subTableInfo["Count"].AsInt;
		int rewardLimitCount = subTableInfo["RewardLimitCount"].AsInt;
		// Total progress the row can ever pay out: with Count 10 and RewardLimitCount 3, this is
		// 30.
		int repeatedLimitCount = rewardLimitCount * maxUsedCount;
		Desc.SetText(subTableInfo["Desc"].Value);

		//Reward Icons
		{
			for (int i = 0; i < RewardIcons.Length; i++)
			{
				if (i < subTableInfo["Rewards"].Count)
				{
					RewardIcons[i].InitByRewardJSON(subTableInfo["Rewards"][i]);
				}
				else
				{
					RewardIcons[i].SetActive(false);
				}
			}
		}

		//IsComplete
		Completed.SetActive(currentUsedCount == repeatedLimitCount);

		// Completed, set above, means every allowed claim is used. The bar shows the partial
		// claim: with count 25, used 10 and Count 10, unclaimed is 15, so the bar is 5/10 = 0.5
		// and the text reads x1. Once the count reaches the total, the bar is full.
		if (Progress != null) Progress.fillAmount = (currentCount >= repeatedLimitCount) ? 1 : ((float)(canReceiveCount % maxUsedCount) / (float)maxUsedCount);

		Count.SetText(Completed.activeSelf ? "" : "x" + (canReceiveCount / maxUsedCount));

		// The shortcut shows only while the total count is below a single claim's worth, and the
		// claim button takes its place whenever the shortcut is hidden.
		ShortCutButton.SetActive(!Completed.activeSelf && (_subTableInfo["QuickMenuIndex"].Count > 0) && currentCount < maxUsedCount);//Can't click & should show ShortCutButton

		//ReceiveRewardButton
		ReceiveRewardButton.SetActive(!ShortCutButton.gameObject.activeSelf);
		// Claiming needs at least one full Count of unclaimed progress.
		ReceiveRewardButton.interactable = (!Completed.activeSelf && (!(canReceiveCount < maxUsedCount)));
		ReceiveRewardEffect.SetActive(!Completed.activeSelf && !(canReceiveCount < maxUsedCount));
	}
}
