/*
 * Shows one hero entry on a battle result screen, with its owner's nickname and hero icon, and
 * lets the viewer send or accept a friend request from it. Init stores the relationship type and
 * nickname, then fills the icon and label. The relationship type decides whether the request
 * button shows and what colour the nickname is. OnEnable routes button clicks to OnClick, which
 * posts the stored nickname to "/friend/request" only for the None and AcceptAbleUser types. On
 * success it moves the entry to RequestedUser or MyFriend, which hides the button again, so Init
 * must run before any click.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BattleResultRampartHero : MonoBehaviour
{
	public enum RampartHeroType
	{
		Unknown,
		None,
		Me,
		MyFriend,
		AcceptAbleUser,
		RequestedUser
	}

	public CustomText Nickname;

	public HeroIcon HeroIcon;

	public Button ButtonFriendRequest;

	private string _nickname;

	private BattleResultRampartHero.RampartHeroType __RampartHeroType;

	/// <summary>
	/// Shows the button only for the two types OnClick acts on (None and AcceptAbleUser). The
	/// viewer's own entry gets a warm tint and every other type gets white.
	/// </summary>
	private void SetRampartHeroType(BattleResultRampartHero.RampartHeroType value)
	{
		this.__RampartHeroType = value;
		BattleResultRampartHero.RampartHeroType rampartHeroType = this.__RampartHeroType;
		if (rampartHeroType == BattleResultRampartHero.RampartHeroType.AcceptAbleUser || rampartHeroType == BattleResultRampartHero.RampartHeroType.None)
		{
			this.ButtonFriendRequest.gameObject.SetActive(true);
		}
		else
		{
			this.ButtonFriendRequest.gameObject.SetActive(false);
		}
		if (this.__RampartHeroType == BattleResultRampartHero.RampartHeroType.Me)
		{
			this.Nickname.color = new Color32(230, 189, 133, byte.MaxValue);
		}
		else
		{
			this.Nickname.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
	}

	private void OnEnable()
	{
		// TakeUntilDisable ends this subscription when the object is disabled, so each re-enable
		// wires exactly one fresh handler. The inner Subscribe is what actually starts the
		// request, and its result is discarded.
		this.ButtonFriendRequest.OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate(Unit _)
		{
			this.OnClick(true).Subscribe<SimpleJSON.JSONNode>();
		}).AddTo(this);
	}

	/// <summary>
	/// Both request branches send the same endpoint and payload and differ only in the message key
	/// and the resulting type. Any other type gets an empty observable and no request. Passing
	/// false skips the dialog, and errors go to ProcessRequestError.
	/// </summary>
	public IObservable<SimpleJSON.JSONNode> OnClick(bool bShowResultMessage = true)
	{
		if (this.__RampartHeroType == BattleResultRampartHero.RampartHeroType.None)
		{
			SimpleJSON.JSONNode jsonnode = new SimpleJSON.JSONClass();
			jsonnode["TargetNickname"] = this._nickname;
			// A response arriving after disable or destroy is dropped, so the state and label of
			// an inactive entry are never changed.
			return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/friend/request", BestHTTP.HTTPMethods.Post, jsonnode, true, false, true).TakeUntilDisable(this).TakeUntilDestroy(this).Do(delegate(SimpleJSON.JSONNode data)
			{
				if (bShowResultMessage)
				{
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("RequestFriend", new object[]
					{
						this.Nickname.text
					});
				}
				this.SetRampartHeroType(BattleResultRampartHero.RampartHeroType.RequestedUser);
				Debug.Log("response friend Nickname : " + this._nickname);
			}, new Action<Exception>(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError));
		}
		if (this.__RampartHeroType != BattleResultRampartHero.RampartHeroType.AcceptAbleUser)
		{
			return Observable.Empty<SimpleJSON.JSONNode>();
		}
		SimpleJSON.JSONNode jsonnode2 = new SimpleJSON.JSONClass();
		jsonnode2["TargetNickname"] = this._nickname;
		return MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/friend/request", BestHTTP.HTTPMethods.Post, jsonnode2, true, false, true).TakeUntilDisable(this).TakeUntilDestroy(this).Do(delegate(SimpleJSON.JSONNode _)
		{
			if (bShowResultMessage)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AcceptFriendRequest", new object[]
				{
					this.Nickname.text
				});
			}
			this.SetRampartHeroType(BattleResultRampartHero.RampartHeroType.MyFriend);
			Debug.Log("response friend Nickname : " + this._nickname);
		}, new Action<Exception>(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError));
	}

	public void Init(BattleResultRampartHero.RampartHeroType rampartHeroType, string nickname, string heroIndex, int level, int evolveGrade, int transcendenceGrade, int promotionGrade)
	{
		this.SetRampartHeroType(rampartHeroType);
		this._nickname = nickname;
		this.HeroIcon.Init(heroIndex, string.Empty, string.Empty, evolveGrade, transcendenceGrade, promotionGrade, level, false, null, null, null, null, MyEnum.HEROICON_TYPE.ONLY_ILEP, true, true);
		if (this.__RampartHeroType == BattleResultRampartHero.RampartHeroType.Me)
		{
			// The viewer's own entry shows this braced key instead of the nickname, though
			// _nickname is still stored above.
			this.Nickname.text = "{BattleResultPanel_Rampart_MyHero}";
		}
		else
		{
			this.Nickname.text = nickname;
		}
	}
}
