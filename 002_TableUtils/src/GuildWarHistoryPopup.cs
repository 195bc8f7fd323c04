/*
 * Popup with two tabs listing the guild war battles our guild fought, as attacker or as defender.
 * Both tabs read the same GameResults array from GuildWarManager, sort it newest first, keep only
 * the matching entries and fill the tile list with GuildWarHistoryListItem rows.
 */
using SimpleJSON;
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class GuildWarHistoryPopup : PopupBase {
	public TabList TabList;
	public Sprite SpriteAttack;
	public Sprite SpriteDefense;
	public TileList GuildWarHistoryTileList;

	protected override void Awake() {
		base.Awake();
	}

	protected override void ApplyData() {
		this.UpdateTab();
		// The attacker list is also built directly after this, so the first tab has content even
		// if the click event builds nothing.
		this.TabList.SelectTabButtonWithClickEvent(0);
		this.UpdateHistoryListForAttacker();
	}

	private void UpdateTab() {
		// The count guard stops the two tabs from being added again each time the popup is
		// reopened.
		if (this.TabList._tabButtonData.Count <= 0) {
			this.TabList.AddTabButtonData(new TabList.TabButtonData("{GuildWarHistory_AttackTab}", MyEnum.HeroManageType.Info.ToString(), this.SpriteAttack, string.Empty));
			this.TabList.AddTabButtonData(new TabList.TabButtonData("{GuildWarHistory_DefenseTab}", MyEnum.HeroManageType.Reinforce.ToString(), this.SpriteDefense, string.Empty));
		}
		this.TabList.Init();
	}

	public void OnClickTab(string eventValue = null) {
		// Tab index 0 is Attack and index 1 is Defense, matching the order the buttons were added
		// in.
		switch (TabList.SelectedButtonIndex) {
			case 0:
				this.UpdateHistoryListForAttacker();
				break;
			case 1:
				this.UpdateHistoryListForDefender();
				break;
			default:
				break;
		}
	}

	private void UpdateHistoryListForAttacker() {
		this.GuildWarHistoryTileList.Clear();
		this.GuildWarHistoryTileList.Init();

		var gameResultList = GuildWarManager.Instance.GuildWarData.Value["GameResults"].AsArray.GetAsList();

		// Sorting uses the raw CreatedAt text, so the order follows string comparison rather than
		// parsed times.
		var orderdGameResults = gameResultList.OrderByDescending(j => j["CreatedAt"].Value).ToList();
		int displayIndex = 0;
		for (int i = 0; i < orderdGameResults.Count; i++) {
			var gameResult = orderdGameResults[i];
			string attackerGuildId = gameResult["Attacker"]["GuildId"].Value;
			if (attackerGuildId == MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId) {
				// displayIndex counts only matching results, so rows fill slots 0, 1, 2 and so on
				// with no gaps, even when other results are skipped.
				GuildWarHistoryListItem item = this.GuildWarHistoryTileList.GetItem<GuildWarHistoryListItem>(displayIndex++);
				item.SetData(gameResult);
			}
		}
		this.GuildWarHistoryTileList.UpdateLayout();
	}

	private void UpdateHistoryListForDefender() {
		this.GuildWarHistoryTileList.Clear();
		this.GuildWarHistoryTileList.Init();

		var gameResultList = GuildWarManager.Instance.GuildWarData.Value["GameResults"].AsArray.GetAsList();

		var orderdGameResults = gameResultList.OrderByDescending(j => j["CreatedAt"].Value).ToList();
		int displayIndex = 0;
		for (int i = 0; i < orderdGameResults.Count; i++) {
			var gameResult = orderdGameResults[i];
			string ownerGuildId = gameResult["Defender"]["OwnerGuildId"].Value;
			// A battle counts as a defense when our guild owned the spot; a spot with no owner
			// never matches.
			if (ownerGuildId == MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId) {
				GuildWarHistoryListItem item = this.GuildWarHistoryTileList.GetItem<GuildWarHistoryListItem>(displayIndex++);
				item.SetData(gameResult);
			}
		}
		this.GuildWarHistoryTileList.UpdateLayout();
	}
}
