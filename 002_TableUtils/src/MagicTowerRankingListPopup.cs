/*
 * Shows a magic tower ranking popup with a global tab and a friends tab. Each tab click runs
 * UpdateData, which drops old subscriptions and clears the list. The global tab loads ranks from
 * the server in pages of 10, fetching the next page when the list is pulled past its bottom, up to
 * rank 100, and caches them so later visits redraw without a request. The friends tab asks for
 * each friend's tower record and rebuilds a rank-sorted list as replies arrive. A footer shows the
 * player's own rank, floor and clear time from the magic tower panel data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public class MagicTowerRankingListPopup : PopupBase
{
	private const string TabType_All = "All";
	private const string TabType_Friend = "Friend";

	public TabList TabList;
	public TileList MagicTowerRankingList;
	public ScrollRect MagicTowerRankingScrollRect;
	public MagicTowerRankingListItem MagicTowerRankingListItemPrefab;
	public GameObject MyRankingContainer;
	public GameObject MyNoRankingInfoContainer;
	public CustomText MyRankText;
	public CustomText MyNicknameText;
	public CustomText MyFloorText;
	public CustomText MyGameTimeText;

	/// <summary>
	/// Accumulates every fetched global page; stays null until the first response arrives.
	/// </summary>
	private JSONArray _jMagicTowerRanks;
	/// <summary>
	/// Holds the scroll listener and pending requests; cleared on tab change, on destroy, and when
	/// the final page arrives.
	/// </summary>
	private CompositeDisposable _disposable = new CompositeDisposable();
	/// <summary>
	/// Once false (short page, 100 cached ranks, or a request error), it never becomes true again
	/// for this popup, so UpdateData stops adding the scroll listener.
	/// </summary>
	private bool _canLoadMoreRankingList = true;

	protected override void ApplyData()
	{
		base.ApplyData();
	}

	protected override void Awake()
	{
		base.Awake();

		MagicTowerRankingList.Init();

		TabList.AddTabButtonData(new TabList.TabButtonData("{HighRanking}", TabType_All));
		TabList.AddTabButtonData(new TabList.TabButtonData("{GameReadyTab_Friend}", TabType_Friend));
		// Index 0 is the "All" tab, so the global ranking shows first.
		TabList._initClickIndex = 0;
	}

	private void OnDestroy()
	{
		_disposable.Clear();
	}

	private void LoadRanks()
	{
		// Continues from the last shown item, e.g. a last Rank of 10 makes the next request start
		// at 11.
		int rank = 1;

		if (MagicTowerRankingList.ItemCount > 0)
		{
			MagicTowerRankingListItem lastItem = MagicTowerRankingList.GetLastItem().GetComponent<MagicTowerRankingListItem>();
			rank = lastItem.Rank + 1;
		}

		// Scrolling is re-enabled here because the request path below disables it.
		if (rank >= 100)
		{
			MagicTowerRankingScrollRect.enabled = true;

			return;
		}

		// Scrolling is snapped to the bottom and disabled while a request is in flight, so further
		// scroll events cannot send duplicate requests; both callbacks re-enable it.
		MagicTowerRankingScrollRect.verticalNormalizedPosition = 0.0f;
		MagicTowerRankingScrollRect.enabled = false;

		// For example, rank 11 gives "/magic-tower/ranks/11/10", asking for 10 entries from rank
		// 11.
		string path = string.Format("/magic-tower/ranks/{0}/{1}", rank, 10);

		MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(path, BestHTTP.HTTPMethods.Get, null, true, false, true)
			.Take(1)
			.Subscribe(data =>
			{
				if (_jMagicTowerRanks == null)
				{
					_jMagicTowerRanks = data.AsArray;
				}
				else
				{
					foreach (JSONNode child in data.AsArray.Childs)
					{
						_jMagicTowerRanks.Add(child);
					}
				}

				// A page shorter than 10 marks the end of the data. Clearing here also disposes
				// the scroll listener, so no further pages are requested.
				if (data.AsArray.Count < 10 || _jMagicTowerRanks.Count >= 100)
				{
					_disposable.Clear();
					_canLoadMoreRankingList = false;
				}

				// Only the new page is appended, after the items already shown.
				AddRankingList(data.AsArray.Childs.GetEnumerator());
				MagicTowerRankingScrollRect.enabled = true;
			}, e =>
			{
				_canLoadMoreRankingList = false;
				MagicTowerRankingScrollRect.enabled = true;

				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(e);
			})
			.AddTo(_disposable);
	}

	private void UpdateData()
	{
		_disposable.Clear();
		MagicTowerRankingScrollRect.enabled = true;
		ClearRankingList();

		if (TabList.GetSelectedTabButton().EventValue == TabType_All)
		{
			if (_canLoadMoreRankingList)
			{
				MagicTowerRankingScrollRect.OnValueChangedAsObservable()
					.Subscribe(data =>
					{
						// Fires when the content is pulled past the bottom, where the normalized y
						// drops below 0.
						if (data.y < Vector2.zero.y && _canLoadMoreRankingList && MagicTowerRankingList.ItemCount < 100)
						{
							LoadRanks();
						}
					})
					.AddTo(_disposable);
			}

			if (_jMagicTowerRanks == null)
			{
				LoadRanks();
			}
			else
			{
				// Redraws from the cache without another request.
				UpdateRankingList(_jMagicTowerRanks.Childs.GetEnumerator());
			}
		}
		else
		{
			// Replies can arrive in any order, so each friend who has played is added and the
			// whole list is rebuilt, sorted by ascending Rank.
			JSONArray ranks = new JSONArray();
			JSONArray friends = MonoBehaviourSingleton<MyFriendsInfo>.Instance.MyFriends.Value;

			foreach (JSONNode friend in friends)
			{
				string friendNickName = friend["TargetNickname"].Value;

				MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(friendNickName, MyEnum.FriendInfoType.MagicTowerFootage)
					.TakeUntilDestroy(this)
					.Take(1)
					.Subscribe(jMagicTowerFootageInfo =>
					{
						bool hasPlayedMagicTower = MyFriendsInfo.HasPlayedMagicTower(jMagicTowerFootageInfo);

						if (hasPlayedMagicTower)
						{
							ranks.Add(jMagicTowerFootageInfo);
							UpdateRankingList(ranks.Childs.OrderBy(child => child["Rank"].AsInt).GetEnumerator());
						}
					})
					.AddTo(_disposable);
			}
		}

		int MyFloor = MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Floor"].AsInt;
		// A floor of 0 or less means the player has no record, so the no-ranking container is
		// shown instead.
		bool bHasMyRankData = 0 < MyFloor;

		MyRankingContainer.SetActive(bHasMyRankData);
		MyNoRankingInfoContainer.SetActive(!bHasMyRankData);

		if (bHasMyRankData)
		{
			MyRankText.SetText("{NumberOfRank}", MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Rank"].Value);

			var percentile = (string)MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Percentile"];

			if (string.IsNullOrEmpty(percentile) == false)
			{
				// The percentile text is appended only when the server sent one.
				MyRankText.text += Util.FormatTranslationString("HighRankingPercentile", percentile);
			}

			MyNicknameText.text = (string)MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Nickname"];
			MyFloorText.SetText("{MagicTower_FloorName}", MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Floor"].Value);
			MyGameTimeText.text = Util.GetPlayTimeToFormatString(MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["ClearTime"].Value);
		}
	}

	private void ClearRankingList()
	{
		MagicTowerRankingList.Clear();
		MagicTowerRankingList.UpdateLayout();
	}

	private void UpdateRankingList(IEnumerator<JSONNode> rankingDatas)
	{
		MagicTowerRankingList.Clear();

		int idx = 0;

		while (rankingDatas.MoveNext())
		{
			JSONNode rankingData = rankingDatas.Current;

			var item = MagicTowerRankingList.GetItem<MagicTowerRankingListItem>(idx);
			item.SetData(rankingData);

			idx++;
		}

		MagicTowerRankingList.UpdateLayout();
		// The scroll position is reset because this redraws the list from its first item.
		MagicTowerRankingList.ResetScrollPosition();
	}

	private void AddRankingList(IEnumerator<JSONNode> rankingDatas)
	{
		// Starts at the current count so the new items go after the existing ones.
		int idx = MagicTowerRankingList.ItemCount;

		while (rankingDatas.MoveNext())
		{
			JSONNode rankingData = rankingDatas.Current;

			var item = MagicTowerRankingList.GetItem<MagicTowerRankingListItem>(idx);
			item.SetData(rankingData);

			idx++;
		}

		MagicTowerRankingList.UpdateLayout();
	}

	public void OnClickTabList()
	{
		UpdateData();
	}
}
