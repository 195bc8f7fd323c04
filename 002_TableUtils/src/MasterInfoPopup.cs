/*
 * Shows another player's profile with friend actions. ApplyData stores the nickname from the first
 * data element, and OnEnable then builds the icon and rank panel and requests the player's detail
 * info once. The reply decides whether the player counts as AI (no LoggedInAt). It also fills in
 * the last connect time, icon, arena rate and guild mark, then calls refreshButtons. Every friend
 * button starts hidden. Changes to the MyFriendsInfo collections call refreshButtons again, and
 * each button locks itself before sending its request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TableUtils;


public class MasterInfoPopup : PopupBase
{
	public GameObject MasterIconPrefab;
	public GameObject MasterRankInfoPrefab;
	public GameObject IconContainer;
	public CustomText Nickname;
	public CustomText LastConnectTime;

	public ExtendButton RequestFriend;
	public ExtendButton CancelRequestFriend;
	public ExtendButton AcceptFriend;
	public ExtendButton RejectFriend;
	public ExtendButton RemoveFriend;
	public GameObject MasterRankInfoContainer;
	public PrefabAttacher GuildMarkIconAttacher;

	//Sets data
	string _nickname;
	/// <summary>
	/// Starts true, so refreshButtons hides every friend button until the detail reply reports a
	/// LoggedInAt value.
	/// </summary>
	bool _isAi = true;

	//Controls disposes
	CompositeDisposable _disposable = new CompositeDisposable();


	protected override void Awake()
	{
		base.Awake ();

		// Every friend button starts hidden; refreshButtons later picks which ones to show from
		// friend state and _isAi.
		RequestFriend.gameObject.SetActive(false);
		CancelRequestFriend.gameObject.SetActive(false);
		AcceptFriend.gameObject.SetActive(false);
		RejectFriend.gameObject.SetActive(false);
		RemoveFriend.gameObject.SetActive(false);


		// The button is made non-interactable on click so repeated clicks don't send repeated
		// requests. The reply is ignored here; what changes the visible buttons is the
		// friend-collection subscriptions below.
		RequestFriend.OnClickAsObservable().TakeUntilDestroy (this).Subscribe (_ => {
          	RequestFriend.interactable = false;
			// Passing true here and false from AcceptFriend selects between the two modes of this
			// call.
			MonoBehaviourSingleton<MyFriendsInfo>.Instance.RequestOrAcceptFriend_AsObservable(_nickname, true).Subscribe (rs =>	{
			});
		});
		CancelRequestFriend.OnClickAsObservable().TakeUntilDestroy (this).Subscribe (_ => {
			CancelRequestFriend.interactable = false;
			MonoBehaviourSingleton<MyFriendsInfo>.Instance.CancelRequestFriend_AsObservable(_nickname).Subscribe (rs =>	{
			});
		});
		// Accept and Reject are shown together, so both are locked and only one answer can be
		// sent.
		AcceptFriend.OnClickAsObservable().TakeUntilDestroy (this).Subscribe (_data => {
            AcceptFriend.interactable = false;
            RejectFriend.interactable = false;

			MonoBehaviourSingleton<MyFriendsInfo>.Instance.RequestOrAcceptFriend_AsObservable(_nickname, false).Subscribe (rs =>	{
			});
		});
		RejectFriend.OnClickAsObservable().TakeUntilDestroy (this).Subscribe (_data => {
            AcceptFriend.interactable = false;
            RejectFriend.interactable = false;
            MonoBehaviourSingleton<MyFriendsInfo>.Instance.RejectFriend_AsObservable(_nickname).Subscribe (rs =>	{
			});
		});
		RemoveFriend.OnClickAsObservable().TakeUntilDestroy (this).Subscribe (_data =>	{
			// Removal runs only after the user confirms in the dialog, which receives the nickname
			// as a message argument.
			Action OnOK_RemoveFriend = () =>	{
				RemoveFriend.interactable = false;
				MonoBehaviourSingleton<MyFriendsInfo>.Instance.RemoveMyFriend_AsObservable(_nickname).Subscribe (rs =>	{
				});
			};
			MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("AskRemoveFriend", () =>	OnOK_RemoveFriend(), null, _nickname);
		});


		// Any emission from these friend collections re-evaluates which buttons are visible.
		MonoBehaviourSingleton<MyFriendsInfo>.Instance.MyFriends.TakeUntilDestroy(this).Subscribe(_ =>
			{
				refreshButtons();
			}
		).AddTo(this);


		MonoBehaviourSingleton<MyFriendsInfo>.Instance.RequestFriends.TakeUntilDestroy(this).Subscribe(_ =>
			{
				refreshButtons();
			}
		).AddTo(this);


		MonoBehaviourSingleton<MyFriendsInfo>.Instance.AcceptableFriendRequests.TakeUntilDestroy(this).Subscribe(_ =>
			{
				refreshButtons();
			}
		).AddTo(_disposable);
	}


	protected override void ApplyData()
	{
		base.ApplyData();

		// This nickname is the key for every friend request, info request and visibility check in
		// this popup.
		_nickname = (string)_data[0];
	}


	void OnEnable ()
	{
		// OnEnable can fire before ApplyData has run, so the UI is built only after data has been
		// applied.
		if (!_isApplyDataComplete)
			return;

		UpdateUI();
	}


	void UpdateUI()
	{
		// Each UpdateUI call creates a new icon and rank panel. The icon starts with level 0 and
		// an empty icon id until the detail reply arrives.
		GameObject newIconObject = Util.InstantiateAttachResizeToParent(IconContainer.transform, MasterIconPrefab);
		newIconObject.GetComponent<MasterIcon>().InitAsMercenary(_nickname, 0, string.Empty);
		newIconObject.GetComponent<MasterIcon>().EnableClickTooltip = false;

		Nickname.text = _nickname;
		LastConnectTime.text = string.Empty;

		MasterRankInfoPanel masterRankInfoPanel = Util.InstantiateAttachResizeToParent(MasterRankInfoContainer.transform, MasterRankInfoPrefab).GetComponent<MasterRankInfoPanel>();
		masterRankInfoPanel.Init(_nickname);


		// Take(1) uses only the first reply. TakeUntilDisable drops it if the popup is disabled
		// before it arrives.
		MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(_nickname, MyEnum.FriendInfoType.Detail).TakeUntilDisable(this).Take(1).Subscribe (di =>
		{
			// An empty reply leaves the placeholder UI and the buttons unchanged.
			if (di.Count == 0)
				return;

			// A LoggedInAt key marks a real player. Without it, the placeholder AI text is shown
			// and _isAi hides all friend buttons.
			if (di.ContainsKey("LoggedInAt"))
			{
				LastConnectTime.text = TimeManager.GetConnectTimeGapStringFrom(di["LoggedInAt"].Value);
				_isAi = false;
			}
			else
			{
				LastConnectTime.SetText("{AiMasterName}");
				_isAi = true;
			}

			if (di.ContainsKey("Icon"))
				newIconObject.GetComponent<MasterIcon>().InitAsMercenary(_nickname, di["Level"].AsInt, di["Icon"].Value);

			masterRankInfoPanel.SetRandomArenaAllRateText( di["RandomArenaCount"].AsInt, di["RandomArenaWinCount"].AsInt );

			refreshButtons();

			// An empty guild id shows the no-guild mark right away. Otherwise the mark stays
			// hidden until GuildInfoUpdated fires.
			string guildId = di["GuildId"].Value;
			if (string.IsNullOrEmpty(guildId))
			{
				GuildMarkIconAttacher.SetActive (true);
				GuildMarkIconAttacher.Get<GuildMarkIcon> ().SetNoGuild ();
			}
			else
			{
				GuildMarkIconAttacher.SetActive (false);
				GuildInfo guildInfo = GuildInfoManager.GetGuildInfo (guildId);
				guildInfo.GuildInfoUpdated.TakeUntilDisable (this).Subscribe (__ => {
					GuildMarkIconAttacher.SetActive (true);
					if (string.IsNullOrEmpty (guildInfo.GuildName))
					{
						GuildMarkIconAttacher.Get<GuildMarkIcon> ().SetNoGuild ();
					}
					else
					{
						GuildMarkIconAttacher.Get<GuildMarkIcon> ().SetByGuildInfo (guildInfo);
					}
				});
			}
		}).AddTo(this);
	}


	void refreshButtons()
	{
		// The three membership checks each read MyFriendsInfo by nickname.
		bool isMyFriend = MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsMyFriend(_nickname);
		bool isMyRequestFriend = MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsInRequestFriends(_nickname);
		bool isMyAcceptedRequestFriend = MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsInAcceptableFriends(_nickname);


		// Example: a real player who is not a friend and has a pending request from me gives
		// isMyFriend=false and isMyRequestFriend=true, so only Cancel shows. Accept and Reject
		// share one condition. For an AI, every button is hidden.
		RequestFriend.gameObject.SetActive(!isMyFriend && !isMyRequestFriend && !_isAi);
		CancelRequestFriend.gameObject.SetActive(!isMyFriend && isMyRequestFriend && !_isAi);
		AcceptFriend.gameObject.SetActive(!isMyFriend && isMyAcceptedRequestFriend && !_isAi);
		RejectFriend.gameObject.SetActive(!isMyFriend && isMyAcceptedRequestFriend && !_isAi);
		RemoveFriend.gameObject.SetActive(isMyFriend && !_isAi);
	}
};
