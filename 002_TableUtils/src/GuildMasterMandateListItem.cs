/*
 * Shows one vice master in the mandate list and lets the guild master hand the master role over to
 * them. SetDate stores the member and a callback, then loads that member's detail info
 * asynchronously, and the row's text and icon are filled only when that info arrives. The mandate
 * button first asks for confirmation. The server request is sent only from the confirmed action,
 * and the stored callback runs only on success.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using BestHTTP;

public class GuildMasterMandateListItem : CustomLayoutItem {
	public PrefabAttacher MasterIconAttacher;
	public CustomText NicknameText;
	public CustomText LastLoggedInAtText;
	public ExtendButton MandateButton;

	private GuildMemberInfo _guildMemberInfo;
	private Action _onMandated;

	private void Awake() {
		MandateButton
			.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ => {
				Action confirmAction = () => {
					var param = new JSONClass();
					param["TargetNickname"] = _guildMemberInfo.Nickname;

					// The response is ignored if this row is disabled before it arrives, and
					// failures go to the network manager's shared error handler.
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance
						.Request("/guild/master/mandate", HTTPMethods.Post, param)
						.TakeUntilDisable(this)
						.Subscribe(data => {
							if (_onMandated != null) {
								_onMandated();
							}
						}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError)
						.AddTo(this);
				};

				// The member's nickname is passed as an argument of the confirmation message so it
				// can appear in the prompt.
				MonoBehaviourSingleton<DialogManager>.Instance
					.CreateMessageWithAction("GuildMasterMandateConfirmMessage", confirmAction, null, new object[] { _guildMemberInfo.Nickname });
			});
	}

	public void SetDate(GuildMemberInfo guildMemberInfo, Action onMandated) {
		_guildMemberInfo = guildMemberInfo;
		_onMandated = onMandated;

		MonoBehaviourSingleton<DelayedRequestManager2>.Instance
			.GetFriendInfo_AsObservable(guildMemberInfo.Nickname, MyEnum.FriendInfoType.Detail)
			.TakeUntilDisable(this) 
			.Subscribe(data => {
				_guildMemberInfo.UserDetailInfo = data;
				UpdateDetailInfo();
			})
			.AddTo(this);
	}

	/// <summary>
	/// Reads Level, Icon and LoggedInAt from the detail JSON, so it must run after SetDate's fetch
	/// has filled UserDetailInfo.
	/// </summary>
	private void UpdateDetailInfo() {
		if (_guildMemberInfo == null) {
			return;
		}

		NicknameText.text = _guildMemberInfo.Nickname;

		MasterIconAttacher.Get<MasterIcon>().Init(
			_guildMemberInfo.Nickname,
			_guildMemberInfo.UserDetailInfo["Level"].AsInt,
			_guildMemberInfo.UserDetailInfo["Icon"].Value,
			MyAuthInfo.Provider,
			true
		);

		LastLoggedInAtText.text = TimeManager.GetConnectTimeGapStringFrom(
			_guildMemberInfo.UserDetailInfo["LoggedInAt"].Value
		);
	}
}
