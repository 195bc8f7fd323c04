/*
 * Shows guild rankings across three tabs: this week's ranks, loaded page by page as the list is
 * scrolled; last week's ranks, loaded in one request with the player's own guild picked out; and a
 * reward view. OnClickTab resets the paging state and both lists, then fetches data for the
 * selected tab. Both fetch methods share _lastRank and _noMoreRanks, so ClearRankData must run
 * before each tab's first request. While the popup is enabled, a one-second timer refreshes the
 * countdown to the weekly reward.
 */
using System;
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class GuildRankingPopup : PopupBase {
	public TabList TabList;
	public GameObject ThisWeekRankingContainer;
	public GameObject LastWeekRankingContainer;
	public GameObject RewardContainer;
	public TileList ThisWeekRankingTileList;
	public TileList LastWeekRankingTileList;
	public TileList RankingRewardTileList;
	public GuildRankingListItem MyLastWeekGuildRankingListItem;
	public CustomText NoLastWeeklyRankOfOurGuildText;
	public ExtendButton ShowRankingRewardListPopupButton;
	public ExtendButton ShowWayToGetGuildPointPopup;
	public CustomText WeeklyRewardLeftTimeText;

	private const int _countPerPage = 10;
	/// <summary>
	/// The 1-based rank the next request starts from. After a first page of 10 items it becomes 11.
	/// </summary>
	private int _lastRank;
	private bool _noMoreRanks;
	/// <summary>
	/// Stops the scroll handler from starting a second this-week request while one is still in
	/// flight.
	/// </summary>
	private bool _isRequestingThisWeekRanks;

	public GuildRankingPopup() {
		ClearRankData();
	}

	protected override void ApplyData() {
		base.ApplyData();
	}

	protected override void Awake() {
		base.Awake();

		ThisWeekRankingTileList.ParentScrollRect
			.OnValueChangedAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(data => {
				// Fires when the vertical scroll value drops below zero, which is past the bottom
				// end of the list.
				if (data.y < Vector2.zero.y && !_isRequestingThisWeekRanks) {
					UpdateThisWeekRankData();
				}
			});


		ShowRankingRewardListPopupButton
				.OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ => {
					DialogManager.CreateRankingRewardListPopup
						("GuildFixedRankRewardsInfo", "GuildRatedRankRewardsInfo", "{WeeklyRankingReward}");
				});


		ShowWayToGetGuildPointPopup
				.OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ => {
					MonoBehaviourSingleton<DialogManager>.Instance
						.CreatePopup("WayToGetGuildPointPopup", "{WayToGetGuildPoint}");
				});
	}

	private void OnEnable() {
		// TakeUntilDisable ends this timer on disable, so each enable starts exactly one new
		// timer.
		Observable.Interval(TimeSpan.FromSeconds(1))
			.TakeUntilDisable(this)
			.Subscribe(_ => {
				WeeklyRewardLeftTimeText.SetText
					("{LeftTimeToWeeklyReward}", TimeManager.GetLeftTimeInFormatToDayHHMM
						(MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.Lifecycle["WeeklyRewardStartTime"].Value));
			})
			.AddTo(this);
	}

	private void ClearRankData() {
		_lastRank = 1;
		_noMoreRanks = false;
	}

	private void UpdateUI() {
	}

	private void ClearUI() {
		ThisWeekRankingTileList.Clear();
		ThisWeekRankingTileList.UpdateLayout();
		ThisWeekRankingTileList.ResetScrollPosition();

		LastWeekRankingTileList.Clear();
		LastWeekRankingTileList.UpdateLayout();
		LastWeekRankingTileList.ResetScrollPosition();

		NoLastWeeklyRankOfOurGuildText.gameObject.SetActive(false);
		MyLastWeekGuildRankingListItem.SetActive(false);

		WeeklyRewardLeftTimeText.text = string.Empty;
	 }

	private void UpdateThisWeekRankData() {
		if (_noMoreRanks) {
			return;
		}

		// For example, the second page requests /guild/ranks/11/10.
		var uri = string.Format("/guild/ranks/{0}/{1}", _lastRank, _countPerPage);

		_isRequestingThisWeekRanks = true;

		MonoBehaviourSingleton<HTTPNetworkManager>.Instance
			.Request(uri, HTTPMethods.Get)
			.Subscribe(data => {
				var guilds = data.AsArray;

				UpdateRankingList(data.AsArray, ThisWeekRankingTileList);

				// The next start rank comes from the list's item count, not from the response.
				// With 10 items shown, it is 11.
				_lastRank = ThisWeekRankingTileList.ItemCount + 1;
				// A page shorter than 10 marks the end of the ranks. When the final page holds
				// exactly 10, one more request returns an empty page, and that empty page ends the
				// paging.
				_noMoreRanks = guilds.Count < _countPerPage;
				_isRequestingThisWeekRanks = false;
			}, ex => {
				// The flag is cleared on error too, so a later scroll can retry.
				_isRequestingThisWeekRanks = false;
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(ex);
			});
	}

	private void UpdateRankingList(JSONArray guilds, TileList tileList) {
		var currentItemCount = tileList.ItemCount;

		for (int i=0; i<guilds.Count; i++) {
			var guild = guilds[i];
			// Each new item is appended after the existing ones, at the current item count plus
			// its index in the page.
			var guildRankingListItem = tileList.GetItem<GuildRankingListItem>(currentItemCount + i, true);
			guildRankingListItem.SetData(guild);
		}

		tileList.UpdateLayout();
	}

	private void UpdateLastWeeklyRankData() {
		if (_noMoreRanks) {
			return;
		}

		// Requests up to 100 ranks in a single call; no paging follows.
		var uri = string.Format("/guild/last-weekly-ranks/{0}/{1}", _lastRank, 100);

		MonoBehaviourSingleton<HTTPNetworkManager>.Instance
			.Request(uri, HTTPMethods.Get)
			.Subscribe(data => {
				var guilds = data.AsArray;

				UpdateRankingList(data.AsArray, LastWeekRankingTileList);
				// Setting this blocks further last-week requests until ClearRankData runs on the
				// next tab click.
				_noMoreRanks = true;

				var myGuildId = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GuildId;

				for (int i=0; i<guilds.Count; i++) {
					var guild = guilds[i];

					// On a match, shows the guild's own entry and returns, which skips the no-rank
					// text.
					if (guild["GuildId"].Value == myGuildId) {
						MyLastWeekGuildRankingListItem.SetData(guild);
						MyLastWeekGuildRankingListItem.SetActive(true);
						return;
					}
				}

				NoLastWeeklyRankOfOurGuildText.gameObject.SetActive(true);

			}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError);
	}

	public void OnClickTab(string eventValue = null) {
		ClearRankData();
		ClearUI();

		var selectedTabButtonIndex = TabList.SelectedButtonIndex;

		// Tab index 2 (rewards) fetches nothing; only the containers switch.
		if (selectedTabButtonIndex == 0) {
			UpdateThisWeekRankData();
		} else if (selectedTabButtonIndex == 1) {
			UpdateLastWeeklyRankData();
		}

		ThisWeekRankingContainer.SetActive(selectedTabButtonIndex == 0);
		LastWeekRankingContainer.SetActive(selectedTabButtonIndex == 1);
		RewardContainer.SetActive(selectedTabButtonIndex == 2);

		// Updates the countdown at once instead of waiting for the next timer tick.
		WeeklyRewardLeftTimeText.SetText
			("{LeftTimeToWeeklyReward}", TimeManager.GetLeftTimeInFormatToDayHHMM
				(MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.Lifecycle["WeeklyRewardStartTime"].Value));
	}
}
