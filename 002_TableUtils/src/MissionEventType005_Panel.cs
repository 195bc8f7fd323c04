/*
 * Lists independent one-shot missions. While enabled, each update of the account's mission event
 * data makes the panel release all rows and take one per sub-table entry. Each row reads
 * Index+"Count" and Index+"Rewarded" from the event data, shows progress toward its Count goal and
 * its first reward, and sends a receive request for its Index.
 */
using SimpleJSON;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MissionEventType005_Panel : MissionEventParentPanel
{
	public CustomLayoutManager CustomLayoutManager_;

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
		var missionEventInfo = GetMissionEventInfo();
		if (missionEventInfo.Count == 0) return;

		// The list is rebuilt from scratch on every reload.
		CustomLayoutManager_.ReleaseAll();

		foreach (JSONNode subTableInfo in GetMissionEventSubTableInfo())
		{
			var item = CustomLayoutManager_.Get<MissionEventType005_RewardItem>(true);
			item.Init(missionEventTableInfo["Index"].Value, subTableInfo, missionEventInfo);
		}
	}
}

public class MissionEventType005_RewardItem : CustomLayoutItem
{
	public CustomText Desc;
	public Image Progress;
	public CustomText Count;
	public PropertyIcon RewardIcon;
	public ExtendButton ShortCutButton;//任務在畫面外
	public ExtendButton ReceiveRewardButton;//領獎
	public GameObject Completed;

	private string _missionEventIndex;
	private JSONNode _subTableInfo;

	protected override void Awake()
	{
		// The base class Awake runs before the button handlers are wired.
		base.Awake();
		ShortCutButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				if (QuestInfoButton.ProcessQuickMenuInfo(_subTableInfo["QuickMenuIndex"])) return;
			});

		ReceiveRewardButton.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ =>
			{
				HTTPNetworkManager.Instance.MissionEventType005_ReceiveReward_AsObservable(_missionEventIndex, _subTableInfo["Index"].Value)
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
		bool isDone = true;
		this._missionEventIndex = missionEventIndex;
		this._subTableInfo = subTableInfo;

		string countStr = subTableInfo["Index"].Value + "Count";
		string receiveStr = subTableInfo["Index"].Value + "Rewarded";
		// A missing key leaves the row as it was.
		if (!missionEventInfo.ContainsKey(countStr) || !missionEventInfo.ContainsKey(receiveStr)) return;
		int currentCount = missionEventInfo[countStr].AsInt;
		bool isReceived = missionEventInfo[receiveStr].AsBool;
		int maxUsedCount = subTableInfo["Count"].AsInt;
		Desc.SetText(subTableInfo["Description"].Value);

		// Fill is count over goal, e.g. 3 of 4 gives 0.75.
		Progress.fillAmount = (float)currentCount / (float)maxUsedCount;
		Count.SetText("{0}/{1}", currentCount, maxUsedCount);

		//Reward Icons
		RewardIcon.InitByRewardJSON(subTableInfo["Rewards"][0]);

		// The shortcut needs a quick-menu entry and an unmet goal. The claim button needs the
		// count to equal the goal exactly and the reward not yet received. Completed shows once
		// the Rewarded flag is true, since isDone is always true.
		ShortCutButton.SetActive((_subTableInfo["QuickMenuIndex"].Count > 0) && currentCount < maxUsedCount);//Can't click & should show ShortCutButton

		//ReceiveRewardButton
		ReceiveRewardButton.SetActive(currentCount == maxUsedCount && isReceived == false);

		Completed.SetActive(isReceived == isDone);
	}
}
