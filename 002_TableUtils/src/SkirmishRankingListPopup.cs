/*
 * Popup that lists skirmish rankings in two tabs. The "All" tab is filled from the server in pages
 * of 20 ranks, up to rank 99. The "Friend" tab is built from each friend's arena footage. Every
 * tab click calls UpdateData, which clears the list, disposes the pending requests in _disposables
 * and loads the selected tab. On the "All" tab, pulling past the bottom of the scroll view loads
 * the next page, and scrolling is disabled until that page arrives.
 */
using SimpleJSON;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SkirmishRankingListPopup : PopupBase
{
	private const string TabType_All = "All";
	private const string TabType_Friend = "Friend";

	public TabList TabList;
	public TileList RankingList;
	public ScrollRect RankingScrollRect;
	public SkirmishRankingListItem SkirmishRankingListItemPrefab;

	/// <summary>
	/// Holds the pending request subscriptions. It is replaced on every tab change, so late
	/// responses for the old tab add no rows. UpdateData must create it before LoadSkirmishRanks
	/// adds to it.
	/// </summary>
	private CompositeDisposable _disposables;
	
	protected override void ApplyData ()
	{
		base.ApplyData();
	}
	
	protected override void Awake()
	{
		base.Awake();

		RankingList.Init();

		TabList.AddTabButtonData(new TabList.TabButtonData("{HighRanking}", TabType_All, null, string.Empty, true));
		TabList.AddTabButtonData(new TabList.TabButtonData("{GameReadyTab_Friend}", TabType_Friend, null, string.Empty, true));
		TabList._initClickIndex = 0;
		// The tab change handler is bound by method name to OnClickTabList.
		TabList._changedFunction._function = "OnClickTabList";

		RankingScrollRect.OnValueChangedAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(data =>
				{
					// A negative y means the view was pulled past the bottom.
					if(data.y < Vector2.zero.y
						&& TabList.GetSelectedTabButton().EventValue == TabType_All
						&& RankingList.ItemCount < 100)
					{
						Debug.Log("load");
						// Pins the view to the bottom and disables scrolling, so further scroll
						// events cannot fire duplicate requests before the response re-enables it.
						RankingScrollRect.verticalNormalizedPosition = 0;
						RankingScrollRect.enabled = false;
						LoadSkirmishRanks();
					}
				});
	}
	
	private void OnEnable()
	{
	}
	
	private void LoadSkirmishRanks()
	{
		// For example, if the last row holds rank 40, the request is "/skirmish/ranks/41/20".
		var nextRank = 1;
		var lastItem = RankingList.GetLastItem();
		if(lastItem != null)
		{
			nextRank = lastItem.GetComponent<SkirmishRankingListItem>().Rank + 1;
		}
		if(nextRank >= 100)
		{
			// The scroll handler disabled scrolling before calling this method, so it must be
			// re-enabled on this early return.
			RankingScrollRect.enabled = true;
			return;
		}
		var requestUri = string.Format("/skirmish/ranks/{0}/{1}", nextRank, 20);

        MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(requestUri, BestHTTP.HTTPMethods.Get, MyEnum.TapjoyWhence.NoTrack, null)
			.Take(1)
			.Subscribe(data =>
				{
					var skirmishRankingData = data.AsArray;
					var lastIndex = RankingList.ItemCount;
					for(int i = 0; i < skirmishRankingData.Count; ++i)
					{
						// New rows are placed after the existing ones, starting at index
						// lastIndex.
						var item = RankingList.GetItem<SkirmishRankingListItem>(lastIndex + i);
						item.SetData(skirmishRankingData[i]);
					}
					RankingList.UpdateLayout();
					RankingScrollRect.enabled = true;
				}).AddTo(_disposables);
	}
	
	private void UpdateData()
	{
		ClearUI();
		// Restores scrolling in case a pending page request was dropped while scrolling was
		// disabled.
		RankingScrollRect.enabled = true;
		if(_disposables != null)
		{
			_disposables.Dispose();
		}
		_disposables = new CompositeDisposable();
		if(TabList.GetSelectedTabButton().EventValue == TabType_All)
		{
			LoadSkirmishRanks();
		}
		else
		{
			var friendDatas = MonoBehaviourSingleton<MyFriendsInfo>.Instance.MyFriends.Value;
			foreach(JSONNode friendData in friendDatas)
			{
				MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(friendData["TargetNickname"].Value, MyEnum.FriendInfoType.ArenaFootage, false)
					.TakeUntilDestroy(this)
					.Take(1)
					.Subscribe(skirmishFootage =>
						{
							// Friends who have not played arena are skipped. Each qualifying
							// response adds one row, so rows appear in the order the responses
							// arrive.
							if(MyFriendsInfo.HasPlayedArena(skirmishFootage))
							{
								var item = RankingList.GetItem<SkirmishRankingListItem>(RankingList.ItemCount);
								item.SetDataForFriend(skirmishFootage);
								RankingList.UpdateLayout();
							}
						})
					.AddTo(_disposables);
			}
		}
	}
	
	private void ClearUI()
	{
		RankingList.Clear();
		RankingList.UpdateLayout();
		RankingList.ResetScrollPosition();
	}

	public void OnClickTabList()
	{
		UpdateData();
	}
}
