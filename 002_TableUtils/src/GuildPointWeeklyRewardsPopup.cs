/*
 * Fills the weekly guild point rewards list once, on Awake, with one item per entry of the rewards
 * table in table order, then lays out the list and scrolls back to the start.
 */
using System.Linq;
using SimpleJSON;

public class GuildPointWeeklyRewardsPopup : PopupBase {
	public TileList RewardTileList;

	protected override void Awake() {
		RewardTileList.Init();
		RewardTileList.Clear();

		var rewardsInfo = JSONManager.GetSJObject("GuildPointWeeklyRewardsInfo", true);

		for (int i=0; i<rewardsInfo.Keys.Count(); i++) {
			var rewardInfo = rewardsInfo.GetValueByIndex(i);

			var rewardItem = RewardTileList.GetItem<GuildPointWeeklyRewardsListItem>(i, true);

			rewardItem.SetData(rewardInfo);
		}

		RewardTileList.UpdateLayout();
		RewardTileList.ResetScrollPosition();
	}
}
