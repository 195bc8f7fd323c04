/*
 * Shows one hero rating board entry and lets the viewer like, dislike or delete it, with the
 * entry's fields kept in a JSON node that the UI is redrawn from. init stores the node and the
 * owner's callbacks, then fetches the viewer's current vote. Awake wires the two toggles and the
 * delete button. A vote change posts to the server, adjusts the local like and dislike counts from
 * the old and new vote, redraws, and notifies the owner; on failure a redraw puts the toggles
 * back. A companion pool clones these entries and places each one first or last under a shared
 * parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;
using UniRx;
using UniRx.Toolkit;

using Gpm.Ui;

public class HeroRatingBoardListItem : MonoBehaviour
{
	public GameObject Best;
	public CustomText Name;
	public CustomText Date;
	public HeroRatingInfo HeroRatingInfoPVP;
	public HeroRatingInfo HeroRatingInfoPVE;
    public ToggleButton LikeToggleButton;
	public CustomText LikeCount;
	public ToggleButton DislikeToggleButton;
	public CustomText DislikeCount;
	public CustomText Content;
	public ExtendButton DeleteButton;

	private System.Action<HeroRatingBoardListItem> _onDeleteSuccess;
	private System.Action<HeroRatingBoardListItem> _onChangeLike;

	/// <summary>
	/// Single source for the UI; vote handling writes Like and Dislike back into it so UpdateUI
	/// shows the new counts.
	/// </summary>
	public JSONNode JData { get; private set; }
	public bool _isBest = false;
	public void SetBest(bool isBest)
	{
		_isBest = isBest;
		// Written into the node as well, so calling init again with the same node restores the
		// flag.
		JData["_IsBest"] = isBest.ToString();
	}
	public string Id { get { return JData["Id"].Value; } }
	public int Like { get { return JData["Like"].AsInt; } }
	public int Dislike { get { return JData["Dislike"].AsInt; } }

	public enum VoteStateType
	{
		None,
		Like,
		Dislike
	}
	/// <summary>
	/// The viewer's own vote; it changes only through server responses or SetVoteInfo, never
	/// directly from a toggle.
	/// </summary>
	private VoteStateType _voteState = VoteStateType.None;
	public VoteStateType VoteState { get { return _voteState; }}

	public void init(JSONNode jData, System.Action<HeroRatingBoardListItem> onDeleteSuccess, System.Action<HeroRatingBoardListItem> onChangeLike)
	{
		JData = jData;

        _isBest = jData.ContainsKey("_IsBest") ? jData["_IsBest"].AsBool : false;

		_onDeleteSuccess = onDeleteSuccess;
		_onChangeLike = onChangeLike;

		// Asks for the viewer's vote on this entry; TakeUntilDestroy drops a reply that arrives
		// after the item is destroyed.
		var req = MonoBehaviourSingleton<DelayedRequestManager2>.Instance.Request_AsObservable("/user/hero/rating-vote/" + (string)JData["Id"], BestHTTP.HTTPMethods.Get, null, false, false, true);
		req.TakeUntilDestroy(this).Subscribe(jRecvData =>
		{
			_updateVoteToogle(jRecvData["Vote"].Value);
			UpdateUI();
		}).AddTo(this);
	}

	private void Awake()
	{
		// OnChanged also fires when UpdateUI sets IsOn, so these guards skip any toggle state that
		// already matches _voteState. For example, with state Like, UpdateUI turning Like on
		// returns here and sends nothing.
		LikeToggleButton.OnChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			bool isOn = this.LikeToggleButton.IsOn;
			if (isOn == true && _voteState == VoteStateType.Like)
				return;
			// Clearing Like when it was not the recorded vote is ignored, e.g. UpdateUI switching
			// it off while the state is Dislike.
			if (isOn == false && _voteState != VoteStateType.Like)
				return;

			_vote(isOn ? VoteStateType.Like : VoteStateType.None);
		}).AddTo(this);
		DislikeToggleButton.OnChanged.AsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			bool isOn = this.DislikeToggleButton.IsOn;
			if (isOn == true && _voteState == VoteStateType.Dislike)
				return;
			if (isOn == false && _voteState != VoteStateType.Dislike)
				return;

			_vote(isOn ? VoteStateType.Dislike : VoteStateType.None);
		}).AddTo(this);

		DeleteButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
		{
			// The remove request is built only inside the confirm callback, so it is sent after
			// the user answers yes; it identifies the entry by Index.
			System.Action onConfirm = () =>
			{
				JSONNode jSendData = new JSONClass();
				jSendData["Index"] = JData["Index"];
				var req = MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/rating/remove", BestHTTP.HTTPMethods.Post, jSendData, true, false, true);
				// TakeUntilDisable drops the reply if the item is disabled first, so the delete
				// callback is not invoked.
				req.TakeUntilDisable(this).Subscribe(jData =>
				{
					if (_onDeleteSuccess != null)
						_onDeleteSuccess(this);
				}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError).AddTo(this);
			};

			MonoBehaviourSingleton<DialogManager>.Instance.CreateCustomMessage(
				"{HeroRatingBoard_DeleteMyContent_ConfirmTitle}",
				"{HeroRatingBoard_DeleteMyContent_ConfirmMessage}",
				MessageWindow.TYPE.MB_YESNO, onConfirm, null);
		}).AddTo(this);
	}

	/// <summary>
	/// Before init there is no data to draw; afterwards each activation redraws from JData.
	/// </summary>
	private void OnEnable()
	{
		if (JData == null)
		    return;

		UpdateUI();
	}
	
	/// <summary>
	/// Sets the vote and counts directly, without any request.
	/// </summary>
	public void SetVoteInfo(VoteStateType voteState, int like, int dislike)
	{
		_voteState = voteState;

		JData["Like"] = like;
        JData["Dislike"] = dislike;

		UpdateUI();
	}

	private void UpdateUI()
	{
		if (JData == null)
			return;

		Best.SetActive(_isBest);

		Name.text = JData["Nickname"];

		var date = System.DateTime.Parse(JData["CreatedAt"].Value);
		Date.text = date.ToString("yyyy/MM/dd");

		HeroRatingInfoPVP.Init("{HeroRating_PVPRating}", JData["PvpRating"].AsInt);
		HeroRatingInfoPVE.Init("{HeroRating_PVERating}", JData["PveRating"].AsInt);

		LikeCount.text = JData["Like"];
		DislikeCount.text = JData["Dislike"];

		// Delete is offered only when the entry's nickname equals the signed-in account's
		// nickname.
		DeleteButton.SetActive(JData["Nickname"].Value == MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);

		Content.text = JData["Content"];

		// Setting IsOn here raises OnChanged, which the guards in Awake absorb.
		switch (_voteState)
		{
			case VoteStateType.Like:
				LikeToggleButton.IsOn = true;
				DislikeToggleButton.IsOn = false;
				break;
			case VoteStateType.Dislike:
				LikeToggleButton.IsOn = false;
				DislikeToggleButton.IsOn = true;
				break;
			default:
				LikeToggleButton.IsOn = false;
				DislikeToggleButton.IsOn = false;
				break;
		}
	}

	/// <summary>
	/// Any value other than "Like" or "Dislike", including an empty string, maps to None.
	/// </summary>
	private void _updateVoteToogle(string vote)
	{
		switch (vote)
		{
			case "Like":
				_voteState = VoteStateType.Like;
				break;
			case "Dislike":
				_voteState = VoteStateType.Dislike;
				break;
			default:
				_voteState = VoteStateType.None;
				break;
		}
	}

	/// <summary>
	/// oldVoteState is captured before the request so the count change can be worked out once the
	/// reply arrives.
	/// </summary>
	private void _vote(VoteStateType newState)
	{
		if (_voteState == newState)
			return;
		if (JData == null)
			return;
		if (string.IsNullOrEmpty(JData["Id"].Value))
			return;
		
		var oldVoteState = _voteState;
		// None removes the existing vote; Like or Dislike is sent to the set endpoint instead.
		if (newState == VoteStateType.None)
		{
			JSONNode jSendData = new JSONClass();
			jSendData["HeroRatingId"] = JData["Id"];
			var req = MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/rating-vote/remove", BestHTTP.HTTPMethods.Post, jSendData, true, false, true);
			req.TakeUntilDisable(this).Subscribe(jData =>
			{
				_updateVoteToogle(string.Empty);

				_onChangedVoteState(oldVoteState);

				_requestVoteInfo();

				if(_onChangeLike != null)
				{
					_onChangeLike(this);
				}
			}, _onVoteFailed).AddTo(this);
		}
		else
		{
			JSONNode jSendData = new JSONClass();
			jSendData["HeroRatingId"] = JData["Id"];
			jSendData["Vote"] = newState == VoteStateType.Like ? "Like" : "Dislike";
			var req = MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/rating-vote/set", BestHTTP.HTTPMethods.Post, jSendData, true, false, true);
			req.TakeUntilDisable(this).Subscribe(jData =>
			{
				// A reply for a different rating Id is ignored, leaving state and counts
				// untouched.
				if (jData["HeroRatingId"].Value != JData["Id"].Value)
					return;

				// The state comes from the server's echoed Vote, not from newState.
				_updateVoteToogle(jData["Vote"].Value);

				_onChangedVoteState(oldVoteState);

				_requestVoteInfo();

				if(_onChangeLike != null)
				{
					_onChangeLike(this);
				}
			}, _onVoteFailed).AddTo(this);
		}

		
	}

	// 실패하면 토글을 원래 투표 상태로 되돌린다.
	private void _onVoteFailed(System.Exception err)
	{
		UpdateUI();
		MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError(err);
	}

	private void _requestVoteInfo()
	{
		var req = MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/rating-vote/" + (string)JData["Id"], BestHTTP.HTTPMethods.Get, null, false, true, true);
		req.Subscribe(jRecvData => { }).AddTo(this);
	}

	/// <summary>
	/// Removes the old vote from the counts and adds the new one. Example: old Like, new Dislike,
	/// with Like 5 and Dislike 2, gives Like 4 and Dislike 3; None to Like turns 5 into 6. If the
	/// state did not change, only a redraw happens.
	/// </summary>
	private void _onChangedVoteState(VoteStateType oldVoteState)
	{
		if (oldVoteState != _voteState)
		{
			var like = JData["Like"].AsInt;
			var dislike = JData["Dislike"].AsInt;
			if (oldVoteState == VoteStateType.None)
			{
				if (_voteState == VoteStateType.Like)
				{
					++like;
				}
				else if (_voteState == VoteStateType.Dislike)
				{
					++dislike;
				}
			}
			else if (oldVoteState == VoteStateType.Like)
			{
				--like;
				if (_voteState == VoteStateType.Dislike)
				{
					++dislike;
				}
			}
			else if (oldVoteState == VoteStateType.Dislike)
			{
				--dislike;
				if (_voteState == VoteStateType.Like)
				{
					++like;
				}
			}

			JData["Like"] = like;
			JData["Dislike"] = dislike;
		}

		UpdateUI();
	}
}

class HeroRatingBoardListItemPool : ObjectPool<HeroRatingBoardListItem>
{
	private readonly HeroRatingBoardListItem _prefab;
	private readonly Transform _parentTransform;
	public HeroRatingBoardListItemPool(HeroRatingBoardListItem prefab, Transform parentTransform)
	{
		_prefab = prefab;
		_parentTransform = parentTransform;
		// Clones copy the prefab's active state, so every instance starts inactive.
		_prefab.SetActive(false);
	}

	protected override HeroRatingBoardListItem CreateInstance()
	{
		var instance = GameObject.Instantiate(_prefab); 
		return instance;
	}

	public HeroRatingBoardListItem Rent(HeroRatingBoardPopup.Direction direction)
	{
		var item = base.Rent();
		// Handed out inactive, so activating it later runs OnEnable's redraw.
		item.SetActive(false);
		item.transform.SetParent(_parentTransform);
		// MoreForward appends the item at the end; any other direction puts it first.
		if (direction == HeroRatingBoardPopup.Direction.MoreForward)
		{
			item.transform.SetAsLastSibling();
		}
		else
		{
			item.transform.SetAsFirstSibling();
		}
		return item;
	}
	protected override void OnBeforeReturn(HeroRatingBoardListItem instance)
	{
		// Detached from the list parent while it sits in the pool.
		instance.transform.SetParent(null);
		base.OnBeforeReturn(instance);
	}
}
