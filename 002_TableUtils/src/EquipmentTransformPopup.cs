/*
 * Lets the player choose one equipment from the same set group as a given piece, then request its
 * transformation. ApplyData stores the piece's JSON. OnEnable and every candidate click rebuild
 * the whole view through UpdateUI. _selectedResultIndex links the candidate icons, the highlight
 * objects and the cost button, and that button only opens a confirmation popup.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentTransformPopup : PopupBase
{
	public PrefabAttacher CostButtonAttacher;

	public EquipmentSubPanel _EquipmentSubPanel;

	public PrefabAttacher[] CanBeResultEquipmentIconAttachers;

	public GameObject[] SelectedResult;

	public PrefabAttacher SelectedEquipmentIconAttacher;

	private JSONNode _jEquipmentInfo;

	/// <summary>
	/// Position of the chosen result in the same-set-group list; -1 means nothing is chosen, which
	/// the cost button answers with a message.
	/// </summary>
	private int _selectedResultIndex = -1;

	protected override void Awake()
	{
		base.Awake();
		CostButtonAttacher.Get<CostButton>().LabelText.SetText("{EquipmentTransform}");
		CostButtonAttacher.Get<CostButton>().OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate
		{
			if (_selectedResultIndex < 0)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentTransform_PleaseSelect");
			}
			else
			{
				// The confirmation popup receives the source equipment and the index on the
				// selected icon, which UpdateUI set from the chosen list entry.
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentTransformConfirmPopup", "{EquipmentTransform_ConfirmTitle}", new object[2]
				{
					_jEquipmentInfo,
					SelectedEquipmentIconAttacher.Get<EquipmentIcon>().EquipmentIndex
				});
			}
		});
	}

	private void OnEnable()
	{
		// UpdateUI reads _jEquipmentInfo, so it runs only after ApplyData has stored it.
		if (_isApplyDataComplete)
		{
			UpdateUI();
		}
	}

	protected override void ApplyData()
	{
		base.ApplyData();
		_jEquipmentInfo = (JSONNode)_data[0];
	}

	public void UpdateUI()
	{
		string equipmentIndex = (string)_jEquipmentInfo["Index"];
		JSONNode equipmentTableInfo = TableUtils.Tables.EquipmentInfo.Get(equipmentIndex);
		string heroId = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroIdByEquippedEquipmentId(_jEquipmentInfo["Id"].Value);
		// An empty hero id means no hero has this piece equipped, so the sub panel gets null.
		HeroData heroData = ((!string.IsNullOrEmpty(heroId)) ? MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(heroId) : null);
		_EquipmentSubPanel.Init(_jEquipmentInfo, null, heroData);
		_EquipmentSubPanel.gameObject.SetActive(true);
		int transformCost = TableUtils.Tables.UserConfigInfo.GetInt("EquipmentTransformAncientGemCost");
		CostButtonAttacher.Get<CostButton>().SetCost(transformCost, MyEnum.CostType.AncientGem);
		List<JSONNode> equipmentInfosWithSameSetGroup = TableUtils.Tables.EquipmentInfo.GetEquipmentInfosWithSameSetGroup(equipmentIndex, false);
		for (int i = 0; i < CanBeResultEquipmentIconAttachers.Length; i++)
		{
			// Attachers beyond the list are hidden; e.g. with 2 candidates and 4 attachers, slots
			// 2 and 3 are switched off.
			if (equipmentInfosWithSameSetGroup.Count > i)
			{
				((MonoBehaviour)CanBeResultEquipmentIconAttachers[i]).SetActive(true);
				CanBeResultEquipmentIconAttachers[i].Get<PropertyIconAndName>().Init(MyEnum.ProductType.Equipment.ToString(), equipmentInfosWithSameSetGroup[i]["Index"].Value);
				// Copies i because the for variable is shared by every iteration, so closures
				// capturing it would all see its final value.
				int localIndex = i;
				Action<EquipmentIcon> onClick = delegate
				{
					_selectedResultIndex = localIndex;
					UpdateUI();
				};
				CanBeResultEquipmentIconAttachers[i].Get<PropertyIconAndName>().GetComponentInChildren<EquipmentIcon>(true).OverrideOnClick(onClick);
			}
			else
			{
				((MonoBehaviour)CanBeResultEquipmentIconAttachers[i]).SetActive(false);
			}
		}
		for (int j = 0; j < SelectedResult.Length; j++)
		{
			// Highlights match candidates by position, so SelectedResult must keep the same order
			// as CanBeResultEquipmentIconAttachers.
			SelectedResult[j].SetActive(j == _selectedResultIndex);
		}
		if (_selectedResultIndex >= 0)
		{
			((MonoBehaviour)SelectedEquipmentIconAttacher.Get<EquipmentIcon>()).SetActive(true);
			SelectedEquipmentIconAttacher.Get<EquipmentIcon>().Init(equipmentInfosWithSameSetGroup[_selectedResultIndex]);
		}
		else
		{
			((MonoBehaviour)SelectedEquipmentIconAttacher.Get<EquipmentIcon>()).SetActive(false);
		}
		// The tooltip reads the selected icon's fields when clicked, so it shows whatever the last
		// UpdateUI put there.
		SelectedEquipmentIconAttacher.Get<EquipmentIcon>().OverrideOnClick(delegate(EquipmentIcon equipmentIcon)
		{
			EquipmentIcon selectedIcon = SelectedEquipmentIconAttacher.Get<EquipmentIcon>();
			MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipEquipment(selectedIcon.EquipmentIndex, selectedIcon.EquipmentId, selectedIcon.Level, string.Empty, selectedIcon.gameObject);
		});
	}
}
