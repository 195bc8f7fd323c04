/*
 * Works with daily reward windows read from the StartTime and EndTime columns of the table's rows.
 * It finds the window holding the server time and the window after it, and tells whether the
 * account's last claim already falls inside a given window. It also lists every start time in
 * local HH:mm. A window whose start is later than its end crosses midnight, and one side is moved
 * by a day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace TableUtils
{
	public class TimeRewardInfo : TableInfoBase
	{
		public TimeRewardInfo()
			: base("TimeRewardInfo")
		{
			UnityEngine.Debug.Log(string.Empty);
		}

		/// <summary>
		/// 現在時刻で受取れる報酬と次の報酬を返す
		/// </summary>
		public List<JSONNode> GetCurrentNextInfo()
		{
			JSONNode jTimeRewardCurrent = null;
			JSONNode jTimeRewardNext = null;

			JSONNode jTimeTable = GetTable();
			List<JSONNode> jTimeRewardInfoList = jTimeTable.Childs.ToList();
			// Sorts by the raw StartTime string, so the "next" window below is the following row
			// in that string order.
			jTimeRewardInfoList.Sort((lhs, rhs) => lhs["StartTime"].Value.CompareTo(rhs["StartTime"].Value));
			for (int i = 0; i < jTimeRewardInfoList.Count; ++i)
			{
				JSONNode jTimeRewardInfo = jTimeRewardInfoList[i];
				CMDateTime startAt = CMDateTime.ParseFromHHMMSS(jTimeRewardInfo["StartTime"].Value, false);
				CMDateTime endAt = CMDateTime.ParseFromHHMMSS(jTimeRewardInfo["EndTime"].Value, false);
				// Start after end means the window spans midnight; shifting end forward or start
				// back by a day makes the window contain now.
				if (startAt > endAt)
				{
					var now = CMDateTime.ServerNow;
					if (now >= startAt )
					{
						endAt = endAt.AddDays(1);
					}
					else
					{
						startAt = startAt.AddDays(-1);
					}
				}

				if (CMDateTime.IsBetweenNow(startAt, endAt))
				{
					jTimeRewardCurrent = jTimeRewardInfo;
					// After the last window, the next one wraps around to the first.
					if (i + 1 < jTimeRewardInfoList.Count)
					{
						jTimeRewardNext = jTimeRewardInfoList[i + 1];
					}
					else
					{
						jTimeRewardNext = jTimeRewardInfoList[0];
					}
					break;
				}
			}

			// Both entries stay null when no window contains the server time.
			return new List<JSONNode> { jTimeRewardCurrent, jTimeRewardNext };
		}

		/// <summary>
		/// 報酬受取り可能かどうか返す
		/// </summary>
		public bool IsReceiveableReward(JSONNode jTimeRewardInfo)
		{
			CMDateTime lastRewardedAt = MonoBehaviourSingleton<MyAccountInfo>.Instance.TimeRewardedAt.Value;
			CMDateTime startAt = CMDateTime.ParseFromHHMMSS(jTimeRewardInfo["StartTime"].Value, false);
			CMDateTime endAt = CMDateTime.ParseFromHHMMSS(jTimeRewardInfo["EndTime"].Value, false);
			CMDateTime now = CMDateTime.ServerNow;
			// The reward is receivable unless the last claim time already lies inside this
			// window's span.
			if (startAt > endAt)
			{
				if (now >= startAt)
				{
					endAt = endAt.AddDays(1);
				}
				else
				{
					startAt = startAt.AddDays(-1);
				}
				return !CMDateTime.IsBetween(startAt, endAt, lastRewardedAt);
			}
			else
			{
				return !CMDateTime.IsBetween(startAt, endAt, lastRewardedAt);
			}
		}

		public string GetRewardTimeString()
		{
			JSONNode jTimeTable = GetTable();
			List<string> rewardedTimeList = jTimeTable.Childs
				.Select(j=>j["StartTime"].Value).ToList()
				.Select(startDate => CMDateTime.ParseFromHHMMSS(startDate, false).ToLocalTime().ToString("HH:mm")).ToList();
			// These strings are already converted to local time, so sorting them puts them in
			// local clock order.
			rewardedTimeList.Sort();

			string rewardedTimes = string.Empty;
			foreach (string time in rewardedTimeList)
			{
				if (string.IsNullOrEmpty(rewardedTimes))
				{
					rewardedTimes = time;
				}
				else
				{
					rewardedTimes += ", " + time;
				}
			}

			return rewardedTimes;
		}
	}
}
