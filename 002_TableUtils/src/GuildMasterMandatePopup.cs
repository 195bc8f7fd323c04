/*
 * Lists the guild's vice masters as candidates to take over the master role, or shows a notice
 * when there are none.
 */
using System;
using BestHTTP;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildMasterMandatePopup : PopupBase {
	public CustomLayoutManager CustomLayoutManager;
	public GameObject NoViceMasterDescContainer;

	private Action _onMandated;

	protected override void ApplyData() {
		base.ApplyData();

		var onMandated = (Action)_data[0];

        // Wraps the caller's callback so that a successful mandate also closes this popup; a null
        // callback is skipped.
        _onMandated = () => {
			if (onMandated != null) {
				onMandated();
			}

			ClosePopup();
		};

		_isApplyDataComplete = true;
	}

	private void OnEnable() {
		UpdateUI();
	}

	private void UpdateUI() {
		// Builds nothing until ApplyData has run and the player is in a guild.
		if (!_isApplyDataComplete || !MonoBehaviourSingleton<MyAccountInfo>.Instance.IsJoinedGuild()) {
			return;
		}

		var viceMaster = MonoBehaviourSingleton<MyAccountInfo>.Instance.GuildInfo.Value.GetAllMemberInfoByRole(MyEnum.GuildMemberRoleType.ViceMaster);

		if (viceMaster.Count == 0) {
			NoViceMasterDescContainer.SetActive(true);
		} else {
			NoViceMasterDescContainer.SetActive(false);

			foreach (var member in viceMaster) {
				var item = CustomLayoutManager.Get<GuildMasterMandateListItem>(true);
				item.SetDate(member, _onMandated);
			}
		}
	}
}
