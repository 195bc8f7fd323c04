/*
 * Lets the player pick exactly the required number of heroes or equipment items as materials for
 * one combination slot, and passes the picks back through a callback. ApplyData unpacks the
 * material info, a list of ids and the callback, then UpdateUI builds one icon per available item.
 * Each icon click runs a chain of checks that ends in PrivateSelectMaterial. PrivateSelectMaterial
 * keeps the working list, the icon's "Selected" marker and the OK button in step. Unlocking a
 * protected item makes a server call, then rebuilds the grid and keeps the current picks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;
using SimpleJSON;
using System.Linq;

public class CombinationSystemMaterialSelectPopup : PopupBase
{
	/// <summary>
	/// Working selection, where each entry is a JSON node with Type, Id and Count 1. On OK the
	/// callback receives this list object itself, not a copy.
	/// </summary>
	private List<JSONNode> _currentSelectedPropertyInfos = new List<JSONNode>();

	public GameObject PropertyIconContainerPrefab;

	public Transform MaterialContainer;

	public CustomText MessageText;

	public ExtendButton CancelButton;

	public ExtendButton OkButton;

	private CombinationSystemMaterialPanel.MaterialInfo _materialInfo;

	private List<string> _alreadySelectedIds_InOtherMaterial;

	private Action<CombinationSystemMaterialPanel.MaterialInfo, List<JSONNode>> _onSelected;

	protected override void ApplyData()
	{
		// The three _data entries must come in this order and with these types, or the casts
		// throw.
		_materialInfo = (CombinationSystemMaterialPanel.MaterialInfo)_data[0];
		_alreadySelectedIds_InOtherMaterial = (List<string>)_data[1];
		_onSelected = (Action<CombinationSystemMaterialPanel.MaterialInfo, List<JSONNode>>)_data[2];
		UpdateUI();
	}

	protected override void Awake()
	{
		base.Awake();
		MessageText.SetText(string.Empty);
		// OK stays disabled until PrivateSelectMaterial sees the exact required count.
		OkButton.interactable = false;
		OkButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate
		{
			if (null != _onSelected)
			{
				_onSelected(_materialInfo, _currentSelectedPropertyInfos);
			}
			GetComponentInParent<PopupWindow>().CloseManually();
		});
		CancelButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(delegate
		{
			GetComponentInParent<PopupWindow>().CloseManually();
		});
	}

	private void UpdateUI()
	{
		// On the first build the container is empty, so picks are seeded from the material info.
		// On a rebuild after an unlock, the current picks are copied first because the next line
		// clears the list. For example, with two heroes picked, unlocking a third rebuilds the
		// grid with those two still selected.
		List<JSONNode> selectedInfos = MaterialContainer.childCount > 0 ? new List<JSONNode>(_currentSelectedPropertyInfos) : _materialInfo.SelectedPropertyInfos;
		_currentSelectedPropertyInfos.Clear();
		// Old icons are removed so a rebuild does not duplicate them.
		MaterialContainer.DestroyAllChildren();
		// The Type string must name an enum member or Enum.Parse throws. A member other than Hero
		// or Equipment leaves the grid empty.
		switch ((MyEnum.CombinationSystemMaterialType)Enum.Parse(typeof(MyEnum.CombinationSystemMaterialType), _materialInfo.PropertyForCombination["Type"].Value))
		{
		case MyEnum.CombinationSystemMaterialType.Hero:
		{
			List<HeroData> availableMaterialHeroDatas = MonoBehaviourSingleton<CombinationSystemMaterialPanel>.Instance.GetAvailableMaterialHeroDatas(_materialInfo);
			// Heroes are listed alphabetically by their Name value.
			availableMaterialHeroDatas = availableMaterialHeroDatas.OrderBy((HeroData heroData) => heroData.GetCsvValue("Name").Value).ToList();
			for (int j = 0; j < availableMaterialHeroDatas.Count; j++)
			{
				HeroData heroData2 = availableMaterialHeroDatas[j];
				GameObject gameObject = UnityEngine.Object.Instantiate(PropertyIconContainerPrefab);
				gameObject.transform.SetParent(MaterialContainer);
				gameObject.GetComponentInChildren<PropertyIcon>().Init(MyEnum.CombinationSystemMaterialType.Hero.ToString(), heroData2.GetHeroEvolveIndex(), 0, MyEnum.RareEffectType.Default);
				HeroIcon heroIcon = gameObject.GetComponentInChildren<HeroIcon>();
				// The guide tag uses the position after sorting.
				heroIcon.SetGuideTag("cm:" + j);
				heroIcon.Init(heroData2, MyEnum.HEROICON_TYPE.ALL, isShowRarityBG: true, isShowTransAdd: true);
				// Order matters here. A pending max-transcendence reward blocks the pick first. A
				// protected hero asks to unlock. An already picked hero is deselected. A full
				// selection only shows a message. Otherwise the hero is picked.
				Action act = delegate
				{
					MessageText.SetText(string.Empty);
					if (Util.CanReceiveMaxTranscendenceGradeReward(heroData2))
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("CombinationSystem_NeedReceiveReward");
					}
					else if (heroData2.Protected.Value)
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("CombinationSystem_LockedVictimHeroConfirmMessage", delegate
						{
							// Once the server clears protection, the grid is rebuilt so the
							// refreshed item state is shown. The subscription ends if this popup
							// is disabled.
							MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProtectHero_AsObservable(heroData2.HeroId, @protected: false).TakeUntilDisable(this).Subscribe(delegate
							{
								UpdateUI();
								MonoBehaviourSingleton<CombinationSystemMaterialPanel>.Instance.OwnMaterialChanged = false;
							}).AddTo(this);
						});
					}
					else if (_currentSelectedPropertyInfos.Count((JSONNode info) => info["Id"].Value == heroData2.HeroId) > 0)
					{
						PrivateSelectMaterial(heroData2.HeroId, gameObject, select: false);
					}
					else if (_currentSelectedPropertyInfos.Count >= _materialInfo.PropertyForCombination["Count"].AsInt)
					{
						MessageText.SetText("{CombinationSystem_AlreadySelectedAll}");
						heroIcon.ShowTooltipHero(null);
					}
					else
					{
						PrivateSelectMaterial(heroData2.HeroId, gameObject, select: true);
						heroIcon.ShowTooltipHero(null);
					}
				};
				heroIcon.OverrideOnClick(act);
				// Restores each icon's marker from the saved picks. Calling with select false
				// still hides the marker and refreshes OK.
				if (selectedInfos.Count((JSONNode info) => info["Id"].Value == heroIcon.HeroId) > 0)
				{
					PrivateSelectMaterial(heroIcon.HeroId, gameObject, select: true);
				}
				else
				{
					PrivateSelectMaterial(heroIcon.HeroId, gameObject, select: false);
				}
			}
			break;
		}
		case MyEnum.CombinationSystemMaterialType.Equipment:
		{
			List<JSONNode> availableMaterialEquipmentInfos = MonoBehaviourSingleton<CombinationSystemMaterialPanel>.Instance.GetAvailableMaterialEquipmentInfos(_materialInfo);
			// Equipment already in the material info's saved picks is listed first, then the rest
			// by name.
			availableMaterialEquipmentInfos = (from equipmentInfo in availableMaterialEquipmentInfos
				orderby _materialInfo.SelectedPropertyInfos.Count((JSONNode info2) => info2["Id"].Value == equipmentInfo["Id"].Value) > 0 descending, equipmentInfo["EquipmentStatInfo"]["Name"].Value
				select equipmentInfo).ToList();
			for (int i = 0; i < availableMaterialEquipmentInfos.Count; i++)
			{
				JSONNode equipmentInfo = availableMaterialEquipmentInfos[i];
				GameObject gameObject2 = UnityEngine.Object.Instantiate(PropertyIconContainerPrefab);
				gameObject2.transform.SetParent(MaterialContainer);
				gameObject2.GetComponentInChildren<PropertyIcon>().Init(MyEnum.CombinationSystemMaterialType.Equipment.ToString(), equipmentInfo["Index"].Value, 0, MyEnum.RareEffectType.Default);
				EquipmentIcon equipmentIcon = gameObject2.GetComponentInChildren<EquipmentIcon>();
				equipmentIcon.Init(equipmentInfo, isSetEquipCorner: false);
				equipmentIcon.SetGuideTag("cm:" + i);
				// The id is captured per iteration so each click handler refers to its own item.
				string equipmentId = equipmentInfo["Id"].Value;
				Action<EquipmentIcon> act2 = delegate(EquipmentIcon equipmentIcon2)
				{
					MessageText.SetText(string.Empty);
					// Protected is read from the node captured when the grid was built. A rebuild
					// is what refreshes it.
					if (equipmentInfo["Protected"].AsBool)
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction("CombinationSystem_LockedVictimEquipmentConfirmMessage", delegate
						{
							MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProtectEquipment_AsObservable(equipmentId, @protected: false).TakeUntilDisable(this).Subscribe(delegate
							{
								UpdateUI();
								MonoBehaviourSingleton<CombinationSystemMaterialPanel>.Instance.OwnMaterialChanged = false;
							}).AddTo(this);
						});
					}
					else if (_currentSelectedPropertyInfos.Count((JSONNode info) => info["Id"].Value == equipmentId) > 0)
					{
						PrivateSelectMaterial(equipmentId, gameObject2, select: false);
					}
					else if (_currentSelectedPropertyInfos.Count >= _materialInfo.PropertyForCombination["Count"].AsInt)
					{
						MessageText.SetText("{CombinationSystem_AlreadySelectedAll}");
						equipmentIcon.ShowTooltipEquipment(null);
					}
					else
					{
						PrivateSelectMaterial(equipmentId, gameObject2, select: true);
						equipmentIcon.ShowTooltipEquipment(null);
					}
				};
				equipmentIcon.OverrideOnClick(act2);
				if (selectedInfos.Count((JSONNode info) => info["Id"].Value == equipmentId) > 0)
				{
					PrivateSelectMaterial(equipmentId, gameObject2, select: true);
				}
				else
				{
					PrivateSelectMaterial(equipmentId, gameObject2, select: false);
				}
			}
			break;
		}
		}
	}

	private void PrivateSelectMaterial(string id, GameObject go, bool select)
	{
		if (select)
		{
			// Each pick counts as one unit. Its Type is copied from the slot's requirement.
			JSONNode jSONNode = new JSONClass();
			jSONNode["Type"] = _materialInfo.PropertyForCombination["Type"];
			jSONNode["Id"] = id;
			jSONNode["Count"].AsInt = 1;
			_currentSelectedPropertyInfos.Add(jSONNode);
			go.transform.GetFirstChildByName("Selected").SetActive(true);
		}
		else
		{
			// Removes every entry with this id, so a duplicated id is cleared in one step.
			_currentSelectedPropertyInfos.RemoveAll((JSONNode info) => info["Id"].Value == id);
			go.transform.GetFirstChildByName("Selected").SetActive(false);
		}
		// OK is enabled only at equality. For example, with a required Count of 3, two picks leave
		// it off and three turn it on. The full-selection check in the click handlers stops the
		// list from growing past the count.
		OkButton.interactable = _currentSelectedPropertyInfos.Count == _materialInfo.PropertyForCombination["Count"].AsInt;
	}
}
