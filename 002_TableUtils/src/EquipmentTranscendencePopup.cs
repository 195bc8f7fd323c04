/*
 * Shows a popup where the player picks one other copy of an equipment piece as material and asks
 * the server to raise the target item's transcendence grade. OnEnable wires the button, prepares
 * the UI effects and subscribes to the account's equipment collection, so each later change
 * rebuilds the material list (keeping the current selection) and refreshes the display. Init runs
 * only after ApplyData has completed. UpdateUI builds the candidate list, UpdateTranscendence
 * derives button state, level cap and gauges from the selection, and SelectEquipmentIconListItem
 * enforces the selection rules. The _isMaxTranscendence flag, set by UpdateTranscendence, blocks
 * both selecting and sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class EquipmentTranscendencePopup : PopupBase
{
	public PrefabAttacher EquipmentIconAttacher;
	public Image TranscendenceGaugeAfter;
	public Image TranscendenceGauge;
	public CustomText EquipmentNameText;
	public CustomText EquipmentLevelText;
	public CustomText EquipmentTranscendenceText;
	public GameObject EquipmentTranscendenceMax;
	public DisplayedLayout VictimEquipmentIconListDisplayedLayout;
	public CanvasGroup VictimEquipmentIconCanvasGroup;
	public UIFxContainer UIFxContainer;
	public ExtendButton TranscendenceButton;

	private JSONNode _jEquipment;
	private JSONNode _jEquipmentTableInfo;

	private CompositeDisposable _disposable = new CompositeDisposable();
	private List<EquipmentIconListItem> _euipmentIconListItems = new List<EquipmentIconListItem>();
	private bool _isMaxTranscendence;
	private bool bShowNotEnoughStamina;

	protected override void Awake()
	{
		base.Awake();
	}

	void OnEnable()
	{
		// TakeUntilDisable ends these subscriptions when the popup is disabled, so each enable
		// subscribes afresh instead of stacking handlers.
		TranscendenceButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				OnClickTranscendenceButton();
			})
			.AddTo(this);

		MonoBehaviourSingleton<DialogManager>.Instance.SetSortingLayerAsTopMostByHierarchyOrder(UIFxContainer.gameObject, true);
		UIFxContainer.InstantiateUIFx();
		UIFxContainer.StopAllUIFX();

		// Skip(1) ignores the first value emitted on subscribe; Init draws the initial state, and
		// only later changes to the collection trigger this refresh.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Skip(1).TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Passing false keeps the materials the player had selected across the rebuild.
				UpdateUI(false);
				UpdateTranscendence();
			});

		Init();
	}

	void OnDisable()
	{
	}

	protected override void ApplyData()
	{
		base.ApplyData();
	}

	void Init()
	{
		// _data[0] is read only once ApplyData has finished; before that Init leaves the popup
		// untouched.
		if (!_isApplyDataComplete)
			return;

		_jEquipment = (JSONNode)_data[0];
		_jEquipmentTableInfo = TableUtils.Tables.EquipmentInfo.Get(_jEquipment["Index"].Value);

		UpdateUI(true);
		UpdateTranscendence();
	}

	public void UpdateUI(bool bInitSelectedEquipment = true)
	{
		// 장비 초월 재료
		List<string> prevSelectedEquipmentIndexes = new List<string>();
		// Selected Ids are captured here because the list items are released and cleared further
		// down.
		if (!bInitSelectedEquipment)
		{
			prevSelectedEquipmentIndexes = GetSelectedEquipmentIconListItems().Select(i => i.jEquipment["Id"].Value).ToList();
		}
		EquipmentIconAttacher.Get<EquipmentIcon>().Init(_jEquipment, true);
		StringBuilder equipmentNameSetInfoAttached = new StringBuilder();
		equipmentNameSetInfoAttached.Append(TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(_jEquipmentTableInfo["Index"].Value, true));
		if (equipmentNameSetInfoAttached.Length > 0)
			equipmentNameSetInfoAttached.Append(" ");
		equipmentNameSetInfoAttached.Append(_jEquipmentTableInfo["Name"].Value);
		EquipmentNameText.text = equipmentNameSetInfoAttached.ToString();

		// Dropping the old click subscriptions stops released items from still calling
		// SelectEquipmentIconListItem.
		_disposable.Clear();
		VictimEquipmentIconListDisplayedLayout.ReleaseAll();
		_euipmentIconListItems.Clear();

		string equipmentId = _jEquipment["Id"].Value;
		string equipmentIndex = _jEquipment["Index"].Value;
		int equipmentSlot = _jEquipment["EquipmentStatInfo"]["EquipmentSlot"].AsInt;
		
		// Candidates share the target's Index, exclude the target by Id and exclude equipped
		// pieces. They are sorted by level, lowest first, with ties broken by highest option
		// order.
		List<KeyValuePair<string, JSONNode>> victimEquipments = MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value
			.Where(equipment => equipment.Value["Id"].Value != equipmentId && equipment.Value["Index"].Value == equipmentIndex && !MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEquippedEquipment(equipment.Value["Id"].Value))
			.OrderBy(equipment => equipment.Value["Level"].AsInt)
			.ThenBy(equipment => TableUtils.Tables.EquipmentOptionInfo.GetHighestEquipmentOptionOrder(equipment.Value["Options"].AsArray))
			.ToList();


		for (int i = 0; i < victimEquipments.Count; ++i)
		{
			JSONNode jMaterialEquipment = victimEquipments[i].Value;

			EquipmentIconListItem item = VictimEquipmentIconListDisplayedLayout.Get<EquipmentIconListItem>(true);
			item.SetData(jMaterialEquipment);

			item.AlphaCoverImageAttacher.SetActive(false);
			item.gameObject.SetActive(true);

			// Items whose Id was selected before the rebuild are selected again.
			if (prevSelectedEquipmentIndexes.Contains(jMaterialEquipment["Id"].Value))
				item.Selected = true;

			item.EquipmentIconAttacher.Get<EquipmentIcon>().Button.OnClickAsObservable()
				.Subscribe(_ => SelectEquipmentIconListItem(item))
				.AddTo(_disposable);

			_euipmentIconListItems.Add(item);
		}

		VictimEquipmentIconListDisplayedLayout.UpdateDisplayedItems();
	}

	private void UpdateTranscendence()
	{
		// 장비 초월 재료
		var selectedEquipmentList = GetSelectedEquipmentIconListItems();

		var beforeGrade = _jEquipment["TranscendenceGrade"].AsInt;
		var rariety = _jEquipment["EquipmentStatInfo"]["Rarity"].Value;
		var slot = _jEquipment["EquipmentStatInfo"]["EquipmentSlot"].AsInt;
		var maxGrade = TableUtils.Tables.EquipmentTranscendenceInfo.GetMaxTranscendenceGrade(rariety, (MyEnum.EquipmentSlot)slot);
		var beforeLevel = _jEquipment["Level"].AsInt;
		var maxLevel = Util.GetMaxEquipmentLevel(beforeGrade.ToString(), rariety, (MyEnum.EquipmentSlot)slot);

		// This flag is also read by OnClickTranscendenceButton and SelectEquipmentIconListItem.
		_isMaxTranscendence = TableUtils.Tables.EquipmentTranscendenceInfo.IsMaxEquipmentTranscendence(beforeGrade, rariety, (MyEnum.EquipmentSlot)slot);

		if (_isMaxTranscendence)
		{
			TranscendenceButton.interactable = false;
			UIFxContainer.StopUIFx("UIFX_button");

			EquipmentLevelText.SetText("{Lv./}", beforeLevel, maxLevel);
			EquipmentTranscendenceText.SetText(string.Empty);
			TranscendenceGauge.fillAmount = 1f;
			TranscendenceGaugeAfter.fillAmount = 1f;

			EquipmentTranscendenceMax.SetActive(true);
		}
		else
		{
			// This is an assignment, not a comparison: the button becomes interactable only while
			// a material is selected, and the branch follows that value.
			if (TranscendenceButton.interactable = (selectedEquipmentList.Count > 0))
			{
				// Previews the next grade. For example, with grade 2 of max 5, the current gauge
				// fills 0.4 and the after gauge fills 0.6, and the level cap shown is the one for
				// grade 3.
				var afterMaxLevel = Util.GetMaxEquipmentLevel((beforeGrade + 1).ToString(), rariety, (MyEnum.EquipmentSlot)slot);
				var afterGrade = beforeGrade + 1;

				EquipmentLevelText.SetText("{Lv./}", beforeLevel, afterMaxLevel);
				EquipmentTranscendenceText.SetText("{EquipmentTranscendenceText}", afterGrade, maxGrade);
				TranscendenceGauge.fillAmount = (float)beforeGrade / maxGrade;
				TranscendenceGaugeAfter.fillAmount = (float)afterGrade / maxGrade;

				UIFxContainer.PlayUIFx("UIFX_button", false, true);
			}
			else
			{
				// With nothing selected, both gauges show the current grade and the current level
				// cap.
				EquipmentLevelText.SetText("{Lv./}", beforeLevel, maxLevel);
				EquipmentTranscendenceText.SetText("{EquipmentTranscendenceText}", beforeGrade, maxGrade);
				TranscendenceGauge.fillAmount = (float)beforeGrade / maxGrade;
				TranscendenceGaugeAfter.fillAmount = (float)beforeGrade / maxGrade;

				UIFxContainer.StopUIFx("UIFX_button");
			}

			EquipmentTranscendenceMax.SetActive(false);
		}
	}

	public void OnClickTranscendenceButton()
	{
	    if (_isMaxTranscendence)
	        return;

		// 장비 초월 재료
		var victimEquipmentIds = new JSONArray();
		var selectedEquipmentList = GetSelectedEquipmentIconListItems();
		selectedEquipmentList.ForEach(item => victimEquipmentIds.Add(item.EquipmentIconAttacher.Get<EquipmentIcon>().EquipmentId));

		int beforeLevel = _jEquipment["Level"].AsInt;
		var targetEquipmentId = _jEquipment["Id"].Value;
		// Only the first selected material is sent. Selection is limited to one, and the button is
		// not interactable while none is selected.
		var materialEquipmentId = victimEquipmentIds[0].Value;

		MonoBehaviourSingleton<HTTPNetworkManager>.Instance.EquipmentTrancendence_AsObservable(targetEquipmentId, materialEquipmentId)
			.TakeUntilDisable(this)
			.Subscribe(data =>
			{
				var afterLevel = _jEquipment["Level"].AsInt;

				var bTranscendenceSucceed = (beforeLevel < afterLevel);

				OnEquipmentTranscendenceSucceeded();
			}).AddTo(this);
	}

	/// <summary>
	/// UpdateUI(true) rebuilds the list without restoring any selection, and UpdateTranscendence
	/// then resets the button and gauges for the new grade.
	/// </summary>
	void OnEquipmentTranscendenceSucceeded()
	{
		UIFxContainer.StopAllUIFX();
		UIFxContainer.PlayUIFx("UIFX_EquipmentEnchant", true, true);
		MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_Equipment_Enchant"));

		UpdateUI(true);
		UpdateTranscendence();

		UIFxContainer.PlayUIFx("UIFX_EquipmentPromotion_Once", true, true);
		MonoBehaviourSingleton<SoundManager>.Instance.Play2D(SoundManager.GetUIAudioPath("UI_EquipmentPromotion_Once"));
	}

	public void ClearAllSelection()
	{
	    GetSelectedEquipmentIconListItems().ForEach(info =>
	    {
	        // Each selected item is deselected by invoking the click handler of the first Button
	        // found under its icon, so the change goes through the same path as a player click.
	        info.EquipmentIconAttacher.GetComponentInChildren<Button>().onClick.Invoke();
	    });
	    UpdateTranscendence();
	}

	private List<EquipmentIconListItem> GetSelectedEquipmentIconListItems()
	{
		return _euipmentIconListItems.Where(equipmentIconListItem => equipmentIconListItem.Selected == true).ToList();
	}

	private void SelectEquipmentIconListItem(EquipmentIconListItem equipmentIcon)
	{
		if (_isMaxTranscendence)
		{
		    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentTranscendenceMax");
			return;
		}

        // Only one material may be selected at a time, but the selected one can still be clicked
        // to deselect it.
        if (GetSelectedEquipmentIconListItems().Count >= 1 && !equipmentIcon.Selected)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentTranscendenceOneByOne");
			return;
		}

		if (MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEquippedEquipment(equipmentIcon.jEquipment["Id"].Value))
		{
		    MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NotAbleToAddEquippedEquipment");
			return;
		}
		
		// A protected piece is never selected here. Instead, a yes/no dialog asks to send a
		// request that flips its protection, and the player must click the item again afterwards.
		if(equipmentIcon.jEquipment["Protected"].AsBool) 
		{
		    MonoBehaviourSingleton<DialogManager>.Instance.CreateCustomMessage
			(
				string.Empty,
				"{ProtectedEquipmentSellConfirmMessage}",
				MessageWindow.TYPE.MB_YESNO,
				onConfirmCB: () =>
				{
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProtectEquipment_AsObservable(equipmentIcon.jEquipment["Id"].Value, !equipmentIcon.jEquipment["Protected"].AsBool)
						.TakeUntilDisable(this)
						.Subscribe(Info => {})
						.AddTo(this);
				}
			);
			
			return;
		}

		// Toggles the selection, then refreshes the button, gauges and texts.
		equipmentIcon.Selected = !equipmentIcon.Selected;

		UpdateTranscendence();
	}
}
