/*
 * Lets the player rename the guild for a magic gem cost. ApplyData supplies the current name and a
 * close callback. On enable, the popup sets the input length limit and shows the current name and
 * the cost, and each edit rechecks whether the cost button can be pressed. Pressing it validates
 * the new name, posts it to the server, stores the returned guild data, runs the callback and
 * closes the popup.
 */
using System;
using BestHTTP;
using SimpleJSON;
using UnityEngine.UI;
using UniRx;

public class GuildNameChangePopup : PopupBase { 
	public CustomText GuildNameText;
	public InputField NewGuildNameInputField;
	public PrefabAttacher ChangeGuildNameCostButtonAttacher;

	private Action _onClose;
	private string _guildName = string.Empty;

	protected override void ApplyData() {
		base.ApplyData();

		_guildName = (string)_data[0];
		_onClose = (Action)_data[1];
	}

	protected override void Awake() {
		base.Awake();

		ChangeGuildNameCostButtonAttacher.Get<CostButton>()
			.OnClickAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ => {
				var newGuildName = NewGuildNameInputField.text;

				// A name rejected by the validator sends no request.
				if (!ValidationChecker.IsValidGuildName(newGuildName)) {
					return;
				}

				var param = new JSONClass();
				param["GuildName"] = newGuildName;

				MonoBehaviourSingleton<HTTPNetworkManager>.Instance
					.Request("/guild/name/set", HTTPMethods.Post, param)
					.TakeUntilDisable(this)
					.Subscribe(data => {
						MonoBehaviourSingleton<MyAccountInfo>.Instance
							.SetGuildData(data);


						UpdateUI();

						if (_onClose != null) {
							_onClose();
						}

						var popupWindow = MonoBehaviourSingleton<DialogManager>.Instance
							.GetPopupWindow("GuildNameChangePopup");

						popupWindow.OnClickCloseButton();
					}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError)
					.AddTo(this);
			});

		NewGuildNameInputField.OnValueChangedAsObservable()
			.TakeUntilDestroy(this)
			.Subscribe(_ => {
				UpdateInteractable();
			});
	}

	private void OnEnable() {
		NewGuildNameInputField.characterLimit = 
			TableUtils.Tables.GuildConfigInfo.GetInt("MaxGuildNameLength");
		
		UpdateUI();
	}

	private void UpdateUI() {
		GuildNameText.text = _guildName;

		// The config value is a key into the magic gem cost table, not the cost itself.
		var cost = TableUtils.Tables.MagicGemCostInfo.GetCost(
			TableUtils.Tables.GuildConfigInfo.GetStr("RequireMagicGemCostForChangeGuildName")
		);

		ChangeGuildNameCostButtonAttacher.Get<CostButton>().
			SetCost(cost, MyEnum.CostType.MagicGem);

		UpdateInteractable();
	}

	/// <summary>
	/// The button is enabled only for a non-empty name that differs from the current one. With the
	/// current name Alpha, the inputs "" and "Alpha" disable it, while Alpha2 enables it.
	/// </summary>
	private void UpdateInteractable() {
		ChangeGuildNameCostButtonAttacher.Get<ExtendButton>().interactable =
			!string.IsNullOrEmpty(NewGuildNameInputField.text)
			&& _guildName != NewGuildNameInputField.text;
	}
}
