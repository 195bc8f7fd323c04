/*
 * List item for one equipment set. SetData stores the set's equipment rows, the hero, the hero's
 * equipment ids and a click callback, then UpdateUI rebuilds one icon per row. An icon is dimmed
 * when the account has that equipment equipped and it is not among the hero's ids, and flagged
 * when equipping it would raise the hero's combat power.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class EquipmentSetListItem : CustomLayoutItem
{
	//--------------------------------------------------
	// [SerializeField] Properties
	//--------------------------------------------------
	public CustomLayoutManager EquipmentSetListCustomLayout;
	public LayoutGroup EquipmentSetListLayoutGroup;
	public RectTransform EquipmentSetListRectTransform;
	public CustomText SetNameText;

	//--------------------------------------------------
	// Privates
	//--------------------------------------------------
	private List<JSONNode> _jEquipments;
	private HeroData _heroData;
	private List<string> _heroEquipmentIds;
	private System.Action<EquipmentIcon> _onClickEquipmentIconListItem;
	
	private CompositeDisposable _equipmentIconDisposables = new CompositeDisposable();

	public void SetData(List<JSONNode> jEquipments,
		HeroData heroData,
		List<string> heroEquipmentIds,
		System.Action<EquipmentIcon> onClickEquipmentIconListItem)
	{
		_jEquipments = jEquipments;
		_heroData = heroData;
		_heroEquipmentIds = heroEquipmentIds;
		_onClickEquipmentIconListItem = onClickEquipmentIconListItem;

		UpdateUI();
	}

	public void UpdateUI()
	{
		// With no rows, the previous header and icons are left as they were.
		if (_jEquipments.Count == 0)
		{
			return;
		}

		// The header is the set name found through the first row's Index, then the row count, for
		// example a set of 3 rows shows name(3).
		SetNameText.text = string.Format("{0}({1})", TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(_jEquipments[0]["Index"].Value, true), _jEquipments.Count);

		EquipmentSetListCustomLayout.ReleaseAll();
		_equipmentIconDisposables.Clear();

		foreach (JSONNode j in _jEquipments)
		{
			string equipmentId = j["Id"].Value;

			bool isSelectedAnotherInventory = _heroEquipmentIds.Contains(equipmentId);

			var item = EquipmentSetListCustomLayout.Get<EquipmentIconListItem>(true);
			item.SetData(j);
			item.AlphaCoverImageAttacher.SetActive(MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEquippedEquipment(equipmentId) && !isSelectedAnotherInventory);
			item.CombatPowerUpRawImage.SetActive(_heroData.CombatPower.Value < _heroData.GetCombatPowerAfterEquippedEquipment(j));
			item.UpdateDisplayedItem();
			// Each icon's click goes to the callback passed to SetData.
			item.EquipmentIconAttacher.Get<EquipmentIcon>().OverrideOnClick(_onClickEquipmentIconListItem);
		}

		// Turning the layout group off and on and then forcing a rebuild makes the layout
		// recalculate right away for the new items.
		EquipmentSetListLayoutGroup.enabled = false;
		EquipmentSetListLayoutGroup.enabled = true;
		LayoutRebuilder.ForceRebuildLayoutImmediate(EquipmentSetListRectTransform);
	}
}
