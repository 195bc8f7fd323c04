/*
 * Shows the current and next time-reward slots and redraws both every second and whenever
 * TimeRewardedAt notifies. Both subscriptions end when the panel is disabled. The description text
 * is set once, on each enable.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TimeRewardPanel : MonoBehaviour
{
	public PrefabAttacher CurrentTimeReward;
	public PrefabAttacher NextTimeReward;
	public CustomText TimeDesc;
	private void OnEnable()
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeRewardedAt.TakeUntilDisable(this).Subscribe(delegate
		{
			UpdateList();
		}).AddTo(this);
		Observable.Interval(TimeSpan.FromSeconds(1.0)).TakeUntilDisable(this).Subscribe(delegate
			{
				UpdateList();
			}).AddTo(this);
		TimeDesc.SetText("{TimeReward_Description}", TableUtils.Tables.TimeRewardInfo.GetRewardTimeString(), CMDateTime.GetLocalTimeZoneOffsetString());
	}

    private void UpdateList()
	{
		// Entry 0 is the current slot and entry 1 is the next one.
		List<SimpleJSON.JSONNode> currentNextInfo = TableUtils.Tables.TimeRewardInfo.GetCurrentNextInfo();
		SimpleJSON.JSONNode jData = currentNextInfo[0];
		SimpleJSON.JSONNode jData2 = currentNextInfo[1];
        // When the current reward can be claimed, the current row is selected; otherwise the next
        // row is.
        bool flag = TableUtils.Tables.TimeRewardInfo.IsReceiveableReward(jData);
        CurrentTimeReward.Get<TimeRewardListItem>().SetData(jData, true, flag, flag);
		NextTimeReward.Get<TimeRewardListItem>().SetData(jData2, false, false, !flag);
	}
}
