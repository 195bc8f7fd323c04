/*
 * Fills a vertical list with one item per entry of the daily skirmish participation reward table,
 * once, when the popup awakes.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DailySkirmishTryRewardListPopup : PopupBase
{
	public VerticalLayoutGroup RewardList;
	public DailySkirmishTryRewardListItem DailySkirmishTryRewardListItemPrefab;

	protected override void Awake()
	{
		base.Awake();

		var rewards = JSONManager.GetSJObject("SkirmishDailyParticipationRewardInfo", "MyJSONs");

		foreach (var rewardKey in rewards.Keys)
		{
			var reward = rewards[rewardKey];
			var item = Instantiate(DailySkirmishTryRewardListItemPrefab);
			item.transform.SetParent(RewardList.transform);
			item.transform.localScale = Vector3.one;
			var skirmishTypeBar = item.GetComponent<DailySkirmishTryRewardListItem>();
			skirmishTypeBar.SetData(reward);
		}

		// Places the list's top-left corner at zero after all items are added.
		RewardList.GetComponent<RectTransform>().SetLeftTopPosition(Vector2.zero);
	}
}
