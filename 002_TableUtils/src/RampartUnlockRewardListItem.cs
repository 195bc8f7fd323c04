/*
 * Fills one reward-list row with the entry's name, description and first reward icon, and shows a
 * dimming cover when the reward cannot be received.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class RampartUnlockRewardListItem : CustomLayoutItem {
	public CustomText NameText;

	public CustomText DescriptionText;

	public PrefabAttacher PropertyIconAttacher;

	public GameObject AlphaCover;

	public void Init(JSONNode jRewardInfo, bool canReceive) {
		NameText.SetText(jRewardInfo["Name"].Value);
		DescriptionText.SetText(jRewardInfo["Description"].Value);

		PropertyIconAttacher.Get<PropertyIcon>().InitByRewardJSON(jRewardInfo["Rewards"][0]);

		AlphaCover.SetActive(!canReceive);
	}
}
