/*
 * Lets the player challenge another player to a friendly match by nickname, in one of two friend
 * modes. ApplyData prefills the nickname. OnEnable restores the last mode by switching a toggle
 * on, and each toggle change saves and applies the mode through UpdateUI. Start checks the
 * nickname locally, searches for the user, then loads their details before opening the game-ready
 * panel.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendlyMatchPopup : PopupBase
{
	public InputField NicknameInputField;

	public Toggle RandomArenaToggle;

	public Toggle ArenaToggle;

	public ToggleGroup FriendModeTypeToggleGroup;

	public CustomText GameModeRuleDescText;

	public ExtendButton CancelButton;

	public ExtendButton StartMatchButton;

	/// <summary>
	/// Set only by UpdateUI, so it keeps its default until a toggle changes.
	/// </summary>
	private MyEnum.FriendModeType _friendModeType;

	protected override void ApplyData()
	{
		base.ApplyData();
		Util.SetInputFieldText(NicknameInputField, (string)_data[0]);
	}

	private void Awake()
	{
		CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate
		{
			ClosePopup();
		});
		FriendModeTypeToggleGroup.allowSwitchOff = false;
		FriendModeTypeToggleGroup.SetAllTogglesOff();
		RandomArenaToggle.isOn = false;
		ArenaToggle.isOn = false;
		// Skip(1) drops the value UniRx emits on subscribe; the handler passes the toggle's object
		// name whether it turned on or off.
		RandomArenaToggle.OnValueChangedAsObservable().Skip(1).TakeUntilDestroy(this).Subscribe(delegate
		{
			UpdateUI(RandomArenaToggle.name);
		});
		ArenaToggle.OnValueChangedAsObservable().Skip(1).TakeUntilDestroy(this).Subscribe(delegate
		{
			UpdateUI(ArenaToggle.name);
		});
		StartMatchButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate
		{
			if (string.IsNullOrEmpty(NicknameInputField.text))
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("InputNickname");
			}
			else if (MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value == NicknameInputField.text)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("FriendlyMatch_NotForMe");
			}
			else
			{
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.UserSearch_AsObservable(NicknameInputField.text).Subscribe(delegate(JSONNode data)
				{
					// An empty search result means no user has that nickname.
					if (data.AsArray.Count > 0)
					{
						MonoBehaviourSingleton<DelayedRequestManager2>.Instance.GetFriendInfo_AsObservable(NicknameInputField.text, MyEnum.FriendInfoType.Detail, false).TakeUntilDisable(this).Subscribe(delegate(JSONNode friendInfo)
						{
							// A detail reply without an "Icon" key gets the same invalid-nickname
							// message as an empty search.
							if (friendInfo.ContainsKey("Icon"))
							{
								MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Friend, default(LoadScene.LastSceneData), _friendModeType, friendInfo);
								MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady);
								ClosePopup();
							}
							else
							{
								MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_RAID_InvalidTargetNickname");
							}
						}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError).AddTo(this);
					}
					else
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("nw_RAID_InvalidTargetNickname");
					}
				});
			}
		});
	}

	private void OnEnable()
	{
		if (_isApplyDataComplete)
		{
			string savedFriendModeType = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_FriendModeType", string.Empty);
			// No saved value or "RandomArena" selects RandomArenaToggle; any other stored string
			// selects ArenaToggle.
			if (savedFriendModeType == string.Empty || savedFriendModeType == "RandomArena")
			{
				RandomArenaToggle.isOn = true;
			}
			else
			{
				ArenaToggle.isOn = true;
			}
		}
	}

	private void UpdateUI(string friendModeType)
	{
		MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString("Setting_FriendModeType", friendModeType);
		// The toggle's object name is both the dictionary key and the value OnEnable reads back,
		// so toggle names must match those keys.
		_friendModeType = ConstVar.FriendModeTypes_ByString[friendModeType];
		string friendModeTypeDescStringKey = ConstVar.FriendModeTypeDescStringKeys[_friendModeType];
		GameModeRuleDescText.SetText(friendModeTypeDescStringKey);
	}
}
