/*
 * Fills one rank row: the rank number goes into the Rank text's parameters, each reward in the
 * JSON array gets an icon, a count and a visible slot in order, and the leftover slots are hidden.
 */
using System;
using UniRx;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

//-------- SkirmishRankInfo.cs

public class SkirmishRankInfo : MonoBehaviour
{
	private const int MaxRewardsCount = 6;
	public CustomText Rank;
	public SlotInfo[] SlotInfo_ = new SlotInfo[SkirmishRankInfo.MaxRewardsCount];

	[Serializable]
	public struct SlotInfo
	{
		public GameObject Slot;
		public CustomText Text;
	}

	private void Awake()
	{
	}

	public void Init(int rank, JSONNode jRewards)
	{
		this.Rank.SetTextParams(new object[]
		{
			rank
		});

		// num counts the filled slots, and the hiding loop starts from it, so with two rewards
		// slots 2 through 5 are hidden.
		int num = 0;
		if (jRewards.GetType() == typeof(JSONArray) || jRewards.AsArray.Count > 0)
		{
			var iter = jRewards.AsArray;
			foreach (JSONNode current in iter)
			{
				MonoBehaviourSingleton<DynamicItem>.Instance.GetIcon(current["Type"].Value, SlotInfo_[num].Slot, true, MyEnum.RareEffectType.Default, new object[]
				{
					current["Index"].Value
				});
				this.SlotInfo_[num].Text.text = current["Count"].Value;
				this.SlotInfo_[num].Slot.SetActive(true);
				num++;
			}
		}
		for (int j = num; j < SkirmishRankInfo.MaxRewardsCount; j++)
		{
			this.SlotInfo_[j].Slot.SetActive(false);
		}
	}
}
