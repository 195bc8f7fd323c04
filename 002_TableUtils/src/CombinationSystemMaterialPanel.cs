/*
 * Drives a combination panel that shows one result property, a set of material slots and a cost
 * button. ApplyData stores the recipe node, and InitUI places each required material in a slot,
 * drawing its icon and name. Shards and pieces are selected automatically from the inventory.
 * Heroes and equipment are picked through a selection popup, whose callback writes the choice back
 * into the slot and refreshes every visible slot's count and ready state. The cost button checks
 * that every shown slot is ready, asks for confirmation, and then sends the selections from all
 * slots to the server. Changes to account data set OwnMaterialChanged, so the panel rebuilds the
 * next time it gains focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UniRx;
using System.Text;
using SimpleJSON;

public class CombinationSystemMaterialPanel : MonoBehaviourSingleton<CombinationSystemMaterialPanel>
{
	/// <summary>
	/// State for one material slot. PropertyForCombination is the recipe's requirement for this
	/// slot, and SelectedPropertyInfos holds what was chosen for it; the chosen entries are what
	/// the combine request sends.
	/// </summary>
	[Serializable]
	public class MaterialInfo
	{
		public AtlasRawImage AnyImage;

		public PropertyIcon PropertyIcon_;

		public Text CountText;

		public PropertyNameLayout Name;

		/// <summary>
		/// Ready and Ready2 are always toggled together. The cost button's readiness check reads
		/// Ready alone.
		/// </summary>
		public GameObject Ready;

		public GameObject Ready2;

		public JSONNode PropertyForCombination;

		/// <summary>
		/// Shown only when the requirement has a QuickMenuIndex and the slot is not ready.
		/// </summary>
		public ExtendButton ShortcutButton;

		/// <summary>
		/// Index of this slot in MaterialInfos, set in OnEnable. It is used to build guide tags of
		/// the form "mi:&lt;index&gt;".
		/// </summary>
		[HideInInspector]
		public int UsingSlot;

		[HideInInspector]
		public List<JSONNode> SelectedPropertyInfos = new List<JSONNode>();
	}

	public MaterialInfo[] MaterialInfos;

	public PropertyIconAndName SelectedPropertyIconAndName_;

	public CostButton CostButton_;

	/// <summary>
	/// Recipe node received through ApplyData. It is read for Index, ResultProperty,
	/// PropertiesForCombination, MagicGemCostIndex and GoldCost.
	/// </summary>
	private JSONNode _combinationSystemTableInfo;

	/// <summary>
	/// Set by the account-data streams and cleared at the start of InitUI. OnFocus checks it to
	/// decide whether to rebuild.
	/// </summary>
	public bool OwnMaterialChanged;

	protected override void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		// Every subscription here uses TakeUntilDisable, so each one ends when the panel is
		// disabled and is created again on the next enable.
		CostButton_.OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate
		{
			// Built here but not run directly; it is handed to the confirm popup as the last
			// parameter.
			Action action = delegate
			{
				// Flattens the selections of all slots into one request array. Unused slots
				// contribute nothing because InitUI cleared their lists.
				JSONArray jSONArray = new JSONArray();
				foreach (MaterialInfo i in MaterialInfos)
				{
					i.SelectedPropertyInfos.ForEach(delegate(JSONNode info)
					{
						jSONArray.Add(info);
					});
				}
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.CombinateProperty_AsObservable(_combinationSystemTableInfo["Index"].Value, jSONArray).TakeUntilDisable(this).Subscribe(delegate(JSONNode data)
				{
					// On success the panel closes. Rewards of type Rune and rewards with a count
					// of zero or less are dropped before the list is written back and shown.
					MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
					List<JSONNode> list = Util.CollectReward(data, "Rewards");
					list.RemoveAll((JSONNode reward) => reward["Type"].Value == "Rune" || reward["Count"].AsInt <= 0);
					data["Rewards"].AsArray.SetAsList(list);
					DialogManager.CreateCommonRewardPopup("{CombinationSystem_Result}", string.Empty, data, false, MyEnum.GetBySomeWhereType.CombinationSystem.ToString());
				}).AddTo(this);
			};
			// A slot passes if its icon is inactive (unused) or its Ready marker is on. For a
			// three-material recipe, slots 3 and 4 have inactive icons and pass automatically.
			if (!MaterialInfos.ToList().TrueForAll((MaterialInfo materialInfo) => (!materialInfo.PropertyIcon_.gameObject.activeSelf || materialInfo.Ready.activeSelf == true)))
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("CombinationSystem_SelectAllMaterials");
			}
			else
			{
				// Passes the result icon's product type and index, the message key, the cost type
				// and amount, and the action to run on confirm.
				object[] param = new object[6]
				{
					SelectedPropertyIconAndName_.GetPropertyIcon()._productType,
					SelectedPropertyIconAndName_.GetPropertyIcon()._productIndex,
					"{CombinationSystemConfirmMessage}",
					CostButton_.GetCostType(),
					CostButton_.GetCost(),
					action
				};
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("PropertyIconConfirmPopup", "{Confirm}", param, null, true);
			}
		}).AddTo(this);
		for (int i = 0; i < MaterialInfos.Length; i++)
		{
			MaterialInfo materialInfo = MaterialInfos[i];
			materialInfo.UsingSlot = i;
			materialInfo.AnyImage.GetComponent<ExtendButton>().SetGuideTag("mi:" + i);
			// Clicking the slot image opens the selection popup. Hero and equipment icons get the
			// same handler in UpdateMaterialUI.
			materialInfo.AnyImage.GetComponent<ExtendButton>().OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate
			{
				DisplayMaterialSelectPopup(materialInfo);
			}).AddTo(this);
			materialInfo.ShortcutButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate
			{
				QuestInfoButton.ProcessQuickMenuInfo(materialInfo.PropertyForCombination["QuickMenuIndex"]);
			}).AddTo(this);
		}
		// Skip(1) ignores the first value each stream delivers, so only later changes mark the
		// materials as stale.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroDataChanged.TakeUntilDisable(this).Skip(1).Subscribe(delegate
		{
			this.OwnMaterialChanged = true;
		});
		MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.TakeUntilDisable(this).Skip(1).Subscribe(delegate
		{
			this.OwnMaterialChanged = true;
		});
		MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryShards.TakeUntilDisable(this).Skip(1).Subscribe(delegate
		{
			this.OwnMaterialChanged = true;
		});
		// FocusHandler is a static event. It is added here and removed in OnDisable, so one
		// handler exists per enabled period.
		PanelLayerManager.FocusHandler += OnFocus;
	}

	private void OnDisable()
	{
		PanelLayerManager.FocusHandler -= OnFocus;
	}

	/// <summary>
	/// Rebuilds only when this panel is the one gaining focus and the owned materials changed;
	/// hidingAllPanels is not used.
	/// </summary>
	private void OnFocus(GameObject currentPanel, bool hidingAllPanels)
	{
		if (currentPanel != this.gameObject)
		{
			return;
		}
		if (OwnMaterialChanged)
		{
			InitUI();
		}
	}

	public void ApplyData(object[] param)
	{
		// param[0] must be the recipe node. InitUI depends on it being set first.
		_combinationSystemTableInfo = (JSONNode)param[0];
		InitUI();
	}

	private void InitUI()
	{
		OwnMaterialChanged = false;
		SelectedPropertyIconAndName_.InitByRewardJSON(_combinationSystemTableInfo["ResultProperty"]);
		// Resets every slot, including ones this recipe will not use, so stale icons and
		// selections from a previous recipe disappear.
		MaterialInfos.ToList().ForEach(delegate(MaterialInfo materialInfo)
		{
			MyExtensionMethods.SetActive(materialInfo.PropertyIcon_, false);
			materialInfo.PropertyIcon_.SetEmpty();
			MyExtensionMethods.SetActive(materialInfo.Name, false);
			materialInfo.Name.SetEmpty();
			materialInfo.SelectedPropertyInfos.Clear();
			MyExtensionMethods.SetActive(materialInfo.ShortcutButton, false);
		});
		List<int> list = new List<int>();
		JSONArray jSONArray = _combinationSystemTableInfo["PropertiesForCombination"].AsArray;
		// Maps the material count to slot positions for the layout; for example, 2 materials use
		// slots 3 and 4, and 4 materials use slots 1 to 4. Only counts 1 through 5 have a mapping.
		switch (jSONArray.Count)
		{
		case 1:
			list.Add(0);
			break;
		case 2:
			list.Add(3);
			list.Add(4);
			break;
		case 3:
			list.Add(0);
			list.Add(1);
			list.Add(2);
			break;
		case 4:
			list.Add(1);
			list.Add(2);
			list.Add(3);
			list.Add(4);
			break;
		case 5:
			list.Add(0);
			list.Add(1);
			list.Add(2);
			list.Add(3);
			list.Add(4);
			break;
		}
		for (int i = 0; i < jSONArray.Count; i++)
		{
			MaterialInfo materialInfo = MaterialInfos[list[i]];
			MyExtensionMethods.SetActive(materialInfo.PropertyIcon_, true);
			MyExtensionMethods.SetActive(materialInfo.Name, true);
			materialInfo.PropertyForCombination = jSONArray[i];
			UpdateMaterialUI(materialInfo);
			// Only Shard and Piece requirements are auto-selected. Hero and Equipment requirements
			// wait for the player to choose in the popup.
			if (!(materialInfo.PropertyForCombination["Type"].Value == MyEnum.CombinationSystemMaterialType.Shard.ToString()) && !(materialInfo.PropertyForCombination["Type"].Value == MyEnum.CombinationSystemMaterialType.Piece.ToString()))
			{
				continue;
			}
			string value = materialInfo.PropertyForCombination["Type"].Value;
			// The selection pairs the inventory item's Id with the count the recipe requires, not
			// the owned count.
			JSONNode inventoryProductByIndex = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetInventoryProductByIndex(value, materialInfo.PropertyForCombination["Index"].Value);
			int asInt = inventoryProductByIndex["Count"].AsInt;
			int asInt2 = materialInfo.PropertyForCombination["Count"].AsInt;
			JSONNode jSONNode = new JSONClass();
			jSONNode["Type"] = value;
			jSONNode["Id"] = inventoryProductByIndex["Id"].Value;
			jSONNode["Count"].AsInt = asInt2;
			List<JSONNode> list2 = new List<JSONNode>();
			list2.Add(jSONNode);
			// PrivateSelectMaterial calls UpdateMaterialUI again, so an auto-selected slot is
			// redrawn with its selection in place.
			PrivateSelectMaterial(materialInfo, list2);
		}
		// A non-empty MagicGemCostIndex makes the cost magic gems taken from the cost table;
		// otherwise GoldCost is charged in gold.
		if (!string.IsNullOrEmpty(_combinationSystemTableInfo["MagicGemCostIndex"].Value))
		{
			int cost = TableUtils.Tables.MagicGemCostInfo.GetCost(_combinationSystemTableInfo["MagicGemCostIndex"].Value);
			CostButton_.SetCost(cost, MyEnum.CostType.MagicGem);
		}
		else
		{
			int asInt3 = _combinationSystemTableInfo["GoldCost"].AsInt;
			CostButton_.SetCost(asInt3, MyEnum.CostType.Gold);
		}
	}

	private void UpdateMaterialUI(MaterialInfo materialInfo)
	{
		// Joins name parts with a space only after a non-empty prefix: ("", "A") gives "A" and
		// ("A", "B") gives "A B".
		Func<string, string, string> func = delegate(string origin, string name)
		{
			if (!string.IsNullOrEmpty(origin))
			{
				origin += " ";
			}
			origin += name;
			return origin;
		};

		// Enum.Parse throws if Type is not a member name of the material type enum.
		MyEnum.CombinationSystemMaterialType combinationSystemMaterialType = (MyEnum.CombinationSystemMaterialType)Enum.Parse(typeof(MyEnum.CombinationSystemMaterialType), materialInfo.PropertyForCombination["Type"].Value);
		// The plain image is hidden first. It is shown again for Equipment, or for a Hero that has
		// an IconImage; any other case draws the reward icon instead.
		materialInfo.AnyImage.SetActive(false);
		if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Equipment)
		{
			Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.ETC, materialInfo.PropertyForCombination["IconImage"].Value, materialInfo.AnyImage);
			materialInfo.AnyImage.SetActive(true);
		}
		else if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Hero && materialInfo.PropertyForCombination.ContainsKey("IconImage"))
		{
			Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.RANDOMBOX, materialInfo.PropertyForCombination["IconImage"].Value, materialInfo.AnyImage);
			materialInfo.AnyImage.SetActive(true);
		}
		else
		{
			materialInfo.PropertyIcon_.InitByRewardJSON(materialInfo.PropertyForCombination);
		}
		// Builds the equipment name from optional parts in a fixed order: evolve grade, level,
		// rarity key, stat name, slot key or a generic label, then "xN" when the count exceeds 1.
		// For example, Rarity "3" with Count 2 and no other keys gives "{EquipmentRarity_3}
		// {CombinationSystem_Equipment} x2".
		if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Equipment)
		{
			string origin2 = string.Empty;
			if (materialInfo.PropertyForCombination.ContainsKey("EvolveGrade"))
			{
				int asInt = materialInfo.PropertyForCombination["EvolveGrade"].AsInt;
				origin2 = func(origin2, CustomText.translateTextWithParams("{EvolveGradeWithParam}", asInt));
			}
			if (materialInfo.PropertyForCombination.ContainsKey("Level"))
			{
				int asInt2 = materialInfo.PropertyForCombination["Level"].AsInt;
				origin2 = func(origin2, CustomText.translateTextWithParams("{LevelWithParam}", asInt2));
			}
			if (materialInfo.PropertyForCombination.ContainsKey("Rarity"))
			{
				string value = materialInfo.PropertyForCombination["Rarity"].Value;
				origin2 = func(origin2, "{EquipmentRarity_" + value + "}");
			}
			if (materialInfo.PropertyForCombination.ContainsKey("EquipmentStatIndex"))
			{
				string text = (string)materialInfo.PropertyForCombination["EquipmentStatIndex"];
				origin2 = func(origin2, TableUtils.Tables.EquipmentStatInfo.Get(text)["Name"].Value);
			}
			if (materialInfo.PropertyForCombination.ContainsKey("EquipmentSlots"))
			{
				string[] value2 = materialInfo.PropertyForCombination["EquipmentSlots"].AsArray.GetAsList().Select((JSONNode v) => v.Value).ToArray();
				// Slot values are concatenated without a separator into one text key, so slots
				// [1,2] give "{EquipmentSlot12}".
				origin2 = func(origin2, "{EquipmentSlot" + string.Join(string.Empty, value2) + "}");
			}
			else
			{
				origin2 = func(origin2, "{CombinationSystem_Equipment}");
			}
			if (materialInfo.PropertyForCombination.ContainsKey("Count") && materialInfo.PropertyForCombination["Count"].AsInt > 1)
			{
				int asInt3 = materialInfo.PropertyForCombination["Count"].AsInt;
				origin2 = func(origin2, "x" + asInt3.ToString());
			}
			materialInfo.Name.SetNameManually(origin2);
		}
		else if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Hero)
		{
			string origin3 = string.Empty;
			string empty = string.Empty;
			string empty2 = string.Empty;
			int num = 0;
			// Index looks up HeroEvolveInfo for the hero index and a default evolve grade. An
			// explicit EvolveGrade overrides that grade, and the grade text is always added, even
			// when it is 0.
			if (materialInfo.PropertyForCombination.ContainsKey("Index"))
			{
				empty = (string)materialInfo.PropertyForCombination["Index"];
				JSONNode jSONNode = TableUtils.Tables.HeroEvolveInfo.Get(empty);
				empty2 = (string)jSONNode["HeroIndex"];
				num = jSONNode["EvolveGrade"].AsInt;
			}
			if (materialInfo.PropertyForCombination.ContainsKey("EvolveGrade"))
			{
				num = materialInfo.PropertyForCombination["EvolveGrade"].AsInt;
			}
			origin3 = func(origin3, CustomText.translateTextWithParams("{EvolveGradeWithParam}", num));
			if (materialInfo.PropertyForCombination.ContainsKey("TranscendenceGrade"))
			{
				int asInt4 = materialInfo.PropertyForCombination["TranscendenceGrade"].AsInt;
				origin3 = func(origin3, CustomText.translateTextWithParams("{TranscendenceWithParam}", asInt4));
			}
			if (materialInfo.PropertyForCombination.ContainsKey("Rarity"))
			{
				// The doubled braces in the format string produce a literal text key such as
				// "{HeroRarity_X}".
				string text2 = string.Format("{{HeroRarity_{0}}}", materialInfo.PropertyForCombination["Rarity"].Value);
				origin3 = func(origin3, CustomText.translateTextWithParams("{HeroRarityWithParam}", text2));
			}
			if (!string.IsNullOrEmpty(empty2))
			{
				origin3 = func(origin3, (string)TableUtils.Tables.HeroInfo.Get(empty2)["Name"]);
			}
			if (materialInfo.PropertyForCombination.ContainsKey("Count") && materialInfo.PropertyForCombination["Count"].AsInt > 1)
			{
				int asInt5 = materialInfo.PropertyForCombination["Count"].AsInt;
				origin3 = func(origin3, "x" + asInt5.ToString());
			}
			materialInfo.Name.SetNameManually(origin3);
		}
		else
		{
			// Other types use the reward's standard name and only add the "xN" suffix.
			materialInfo.Name.InitByRewardJSON(materialInfo.PropertyForCombination);
			string text3 = materialInfo.Name.GetName();
			if (materialInfo.PropertyForCombination.ContainsKey("Count") && materialInfo.PropertyForCombination["Count"].AsInt > 1)
			{
				int asInt6 = materialInfo.PropertyForCombination["Count"].AsInt;
				text3 = func(text3, "x" + asInt6.ToString());
			}
			materialInfo.Name.SetNameManually(text3);
		}
		// Hero and equipment icons are created dynamically, so their clicks are overridden here to
		// open the same selection popup as the slot image.
		if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Hero && materialInfo.PropertyIcon_.DynamicItemGameObject != null)
		{
			HeroIcon component = materialInfo.PropertyIcon_.DynamicItemGameObject.GetComponent<HeroIcon>();
			if (component != null)
			{
				component.SetGuideTag("mi:" + materialInfo.UsingSlot);
				materialInfo.PropertyIcon_.DynamicItemGameObject.GetComponent<HeroIcon>().OverrideOnClick(delegate
				{
					DisplayMaterialSelectPopup(materialInfo);
				});
			}
		}
		else if (combinationSystemMaterialType == MyEnum.CombinationSystemMaterialType.Equipment && materialInfo.PropertyIcon_.DynamicItemGameObject != null)
		{
			EquipmentIcon component2 = materialInfo.PropertyIcon_.DynamicItemGameObject.GetComponent<EquipmentIcon>();
			if (component2 != null)
			{
				component2.SetGuideTag("mi:" + materialInfo.UsingSlot);
				component2.OverrideOnClick(delegate
				{
					DisplayMaterialSelectPopup(materialInfo);
				});
			}
		}
		UpdateCountAndReadyUI(materialInfo);
	}

	private void UpdateCountAndReadyUI(MaterialInfo materialInfo)
	{
		MyEnum.CombinationSystemMaterialType combinationSystemMaterialType = (MyEnum.CombinationSystemMaterialType)Enum.Parse(typeof(MyEnum.CombinationSystemMaterialType), materialInfo.PropertyForCombination["Type"].Value);
		int num = 0;
		// Required amount from the recipe, shown as the denominator.
		int asInt = materialInfo.PropertyForCombination["Count"].AsInt;
		switch (combinationSystemMaterialType)
		{
		case MyEnum.CombinationSystemMaterialType.Hero:
			num = GetAvailableMaterialHeroDatas(materialInfo).Count;
			break;
		case MyEnum.CombinationSystemMaterialType.Equipment:
			num = GetAvailableMaterialEquipmentInfos(materialInfo).Count;
			break;
		case MyEnum.CombinationSystemMaterialType.Shard:
			num = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetShardCount(materialInfo.PropertyForCombination["Index"].Value);
			break;
		case MyEnum.CombinationSystemMaterialType.Piece:
			num = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetPieceCount(materialInfo.PropertyForCombination["Index"].Value);
			break;
		}
		// Shows owned over required, green when there is enough and red otherwise; for example,
		// "3/5" is red.
		materialInfo.CountText.text = $"{num}/{asInt}";
		if (num >= asInt)
		{
			materialInfo.CountText.color = new Color(0f, 1f, 0f);
		}
		else
		{
			materialInfo.CountText.color = new Color(1f, 0f, 0f);
		}
		// Readiness differs by type. Hero and Equipment need at least one selection whatever the
		// count, while Shard and Piece need owned to be at least required.
		bool flag = false;
		switch (combinationSystemMaterialType)
		{
		case MyEnum.CombinationSystemMaterialType.Hero:
		case MyEnum.CombinationSystemMaterialType.Equipment:
			if (materialInfo.SelectedPropertyInfos.Count > 0)
			{
				flag = true;
			}
			break;
		case MyEnum.CombinationSystemMaterialType.Shard:
		case MyEnum.CombinationSystemMaterialType.Piece:
			if (num >= asInt)
			{
				flag = true;
			}
			break;
		}
		materialInfo.Ready.SetActive(flag);
		materialInfo.Ready2.SetActive(flag);
		if (materialInfo.PropertyForCombination.ContainsKey("QuickMenuIndex"))
		{
			materialInfo.ShortcutButton.SetActive(!flag);
		}
	}

	private void DisplayMaterialSelectPopup(MaterialInfo materialInfo)
	{
		// After a selection is stored, every visible slot is recounted, because Ids picked here
		// are removed from the available lists of the other slots.
		Action<MaterialInfo, List<JSONNode>> action = delegate(MaterialInfo localMaterialInfo, List<JSONNode> selectedProductInfos)
		{
			PrivateSelectMaterial(localMaterialInfo, selectedProductInfos);
			foreach (MaterialInfo i in MaterialInfos)
			{
				if (i.PropertyIcon_.gameObject.activeSelf)
				{
					UpdateCountAndReadyUI(i);
				}
			}
		};
		// Ids already used by other slots are passed so the popup can exclude them.
		List<string> alreadySelectedIds_InOtherMaterial = GetAlreadySelectedIds_InOtherMaterial(materialInfo);
		MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("CombinationSystemMaterialSelectPopup", "{CombinationSystemMaterialSelectPopupTitle}", new object[3]
		{
			materialInfo,
			alreadySelectedIds_InOtherMaterial,
			action
		}, null, true);
	}

	/// <summary>
	/// Replaces the slot's previous selection entirely, then redraws the slot.
	/// </summary>
	private void PrivateSelectMaterial(MaterialInfo materialInfo, List<JSONNode> selectedPropertyInfos)
	{
		materialInfo.SelectedPropertyInfos.Clear();
		materialInfo.SelectedPropertyInfos.AddRange(selectedPropertyInfos);
		UpdateMaterialUI(materialInfo);
	}

	/// <summary>
	/// Returns owned equipment that is not selected in another slot, matches each constraint the
	/// requirement defines, and is not currently equipped. A missing key places no constraint on
	/// that field.
	/// </summary>
	public List<JSONNode> GetAvailableMaterialEquipmentInfos(MaterialInfo materialInfo)
	{
		List<string> alreadySelectedIds_InOtherMaterial = GetAlreadySelectedIds_InOtherMaterial(materialInfo);
		JSONNode propertyForCombination = materialInfo.PropertyForCombination;
		List<JSONNode> list = (from v in MonoBehaviourSingleton<MyAccountInfo>.Instance.Equipments.Value
			where !alreadySelectedIds_InOtherMaterial.Contains(v.Value["Id"].Value) && (!propertyForCombination.ContainsKey("EvolveGrade") || v.Value["EquipmentStatInfo"]["EvolveGrade"].AsInt == propertyForCombination["EvolveGrade"].AsInt) && (!propertyForCombination.ContainsKey("Level") || v.Value["Level"].AsInt == propertyForCombination["Level"].AsInt) && (!propertyForCombination.ContainsKey("Rarity") || v.Value["EquipmentStatInfo"]["Rarity"].Value == propertyForCombination["Rarity"].Value) && (!propertyForCombination.ContainsKey("EquipmentStatIndex") || v.Value["EquipmentStatInfo"]["Index"].Value == propertyForCombination["EquipmentStatIndex"].Value) && (!propertyForCombination.ContainsKey("EquipmentSlots") || propertyForCombination["EquipmentSlots"].AsArray.GetAsList().Select((JSONNode slot) => slot.AsInt).ToList()
			.Contains(v.Value["EquipmentStatInfo"]["EquipmentSlot"].AsInt)) && !MonoBehaviourSingleton<MyAccountInfo>.Instance.IsEquippedEquipment(v.Value["Id"].Value)
			select v.Value).ToList();
		return list;
	}

	/// <summary>
	/// Same idea for heroes: excludes Ids taken elsewhere and matches the evolve index, rarity,
	/// evolve grade and transcendence grade where the requirement defines them.
	/// </summary>
	public List<HeroData> GetAvailableMaterialHeroDatas(MaterialInfo materialInfo)
	{
		List<string> alreadySelectedIds_InOtherMaterial = GetAlreadySelectedIds_InOtherMaterial(materialInfo);
		JSONNode propertyForCombination = materialInfo.PropertyForCombination;
		List<HeroData> list = new List<HeroData>();
		list = (from heroData in MonoBehaviourSingleton<MyAccountInfo>.Instance.GetAllHeroDatas().Values
			where !alreadySelectedIds_InOtherMaterial.Contains(heroData.HeroId) && (!propertyForCombination.ContainsKey("Index") || heroData.GetHeroEvolveIndex() == propertyForCombination["Index"].Value) && (!propertyForCombination.ContainsKey("Rarity") || !(heroData.HeroRarityType.ToString() != propertyForCombination["Rarity"].Value)) && (!propertyForCombination.ContainsKey("EvolveGrade") || heroData.EvolveGrade.Value == propertyForCombination["EvolveGrade"].AsInt) && (!propertyForCombination.ContainsKey("TranscendenceGrade") || heroData.TranscendenceGrade.Value == propertyForCombination["TranscendenceGrade"].AsInt)
			select heroData).ToList();
		return list;
	}

	/// <summary>
	/// Collects the non-empty Ids from the selections of every other slot. The result can contain
	/// repeats, which is harmless for the Contains checks.
	/// </summary>
	private List<string> GetAlreadySelectedIds_InOtherMaterial(MaterialInfo thisMaterial)
	{
		List<string> alreadySelectedIds_InOtherMaterial = new List<string>();
		MaterialInfo[] materialInfos = MaterialInfos;
		foreach (MaterialInfo materialInfo in materialInfos)
		{
			if (materialInfo != thisMaterial)
			{
				materialInfo.SelectedPropertyInfos.ForEach(delegate(JSONNode info)
				{
					if (!string.IsNullOrEmpty(info["Id"].Value))
					{
						alreadySelectedIds_InOtherMaterial.Add(info["Id"].Value);
					}
				});
			}
		}
		return alreadySelectedIds_InOtherMaterial;
	}
}
