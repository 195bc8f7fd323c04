/*
 * Lets the player pick one guild mark icon from a tab-filtered grid and passes that icon's info to
 * a callback supplied by the caller. ApplyData reads the callback from the popup data and
 * initializes the tabs. Each tab click rebuilds the grid through UpdateUI, which keeps only the
 * entries whose Type matches the selected tab. Clicking a grid item toggles it as the single
 * selection, and Confirm passes the selected item's mark info to the callback before closing the
 * popup.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GuildMarkIconSelectPopup : PopupBase {
	public TabList TabList;
	public TileList GuildMarkIconTileList;
	public ExtendButton ConfirmButton;
	public ExtendButton CancelButton;

	private Action<JSONNode> _onConfirm;
	private GuildMarkIconListItem _selectedGuildMarkIconListItem;

	/// <summary>
	/// Holds only the click subscriptions of the current grid items, so each rebuild can drop all
	/// of them at once; the Confirm and Cancel subscriptions are tied to the component instead.
	/// </summary>
	private CompositeDisposable _disposable = new CompositeDisposable();

	protected override void ApplyData() {
		base.ApplyData();
		_onConfirm = (Action<JSONNode>)_data[0];

		TabList.Init();
	}

	/// <summary>
	/// These subscriptions end on disable, so each enable registers the two buttons again without
	/// stacking duplicate handlers.
	/// </summary>
	private void OnEnable() {
		ConfirmButton
			.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ => {
				// Pressing Confirm with nothing selected does nothing and leaves the popup open.
				if (_selectedGuildMarkIconListItem == null) {
					return;
				}

				_onConfirm(
					_selectedGuildMarkIconListItem.GuildMarkIconAttacher
						.Get<GuildMarkIcon>().GuildMarkInfo
				);

				var popupWindow = MonoBehaviourSingleton<DialogManager>.Instance
					.GetPopupWindow("GuildMarkIconSelectPopup");

				popupWindow.OnClickCloseButton();
			})
			.AddTo(this);

		CancelButton
			.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ => {
				var popupWindow = MonoBehaviourSingleton<DialogManager>.Instance
					.GetPopupWindow("GuildMarkIconSelectPopup");

				popupWindow.OnClickCloseButton();
			}) 
			.AddTo(this);
	}

	private void OnDestroy() {
		if (_disposable != null) {
			_disposable.Dispose();
		}
	}

	public void OnClickTab(string eventValue) {
		UpdateUI();
	}

	public void UpdateUI() {
		if (_selectedGuildMarkIconListItem != null) {
			_selectedGuildMarkIconListItem.Selected = false;
		}

		_selectedGuildMarkIconListItem = null;

		var guildMarkTypeGuildMarkIcons = JSONManager.GetSJObject
			("GuildMarkInfo", true);

		// Drops the handlers from the previous fill before the grid is refilled, so a click is
		// never handled by a subscription left over from an earlier tab.
		_disposable.Clear();

		GuildMarkIconTileList.Init();
		GuildMarkIconTileList.Clear();

		var tabType = TabList.GetSelectedTabButtonEventValue();

		var itemIndex = 0;

		foreach (var key in guildMarkTypeGuildMarkIcons.Keys) {
			var guildMarkIcon = guildMarkTypeGuildMarkIcons[key];

			if (guildMarkIcon["Type"].Value != tabType) {
				continue;
			}

			// itemIndex advances only for matching entries, so the shown items fill slots 0, 1, 2
			// with no gaps even when entries of other types sit between them.
			var guildMarkIconListItem = GuildMarkIconTileList.GetItem<GuildMarkIconListItem>(itemIndex++, true);
			guildMarkIconListItem.SetData(guildMarkIcon);

			guildMarkIconListItem.Button
				.OnClickAsObservable()
				.Subscribe(_ => {
					SelectGuildMarkIcon(guildMarkIconListItem);
				})
				.AddTo(_disposable);
		}

		GuildMarkIconTileList.UpdateLayout();
		GuildMarkIconTileList.ResetScrollPosition();
	}

	private void SelectGuildMarkIcon(GuildMarkIconListItem selectedGuildMarkIconListItem) {
		// Selection toggles. With A selected, clicking B deselects A and selects B, and clicking B
		// again clears the selection.
		if (_selectedGuildMarkIconListItem == selectedGuildMarkIconListItem) {
			_selectedGuildMarkIconListItem.Selected = false;
			_selectedGuildMarkIconListItem = null;

			return;
		}

		if (_selectedGuildMarkIconListItem != null) {
			_selectedGuildMarkIconListItem.Selected = false;
		}

		_selectedGuildMarkIconListItem = selectedGuildMarkIconListItem;
		_selectedGuildMarkIconListItem.Selected = true;
	}
}
