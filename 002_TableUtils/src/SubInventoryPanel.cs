/*
 * Shows the player's hero and equipment sub-inventories in one panel: a dropdown picks a
 * sub-inventory, the matching list is filled with pooled items, and the player can select entries
 * and withdraw them, batch-select by filters, or buy another sub-inventory. OnEnable loads all
 * sub-inventory data from the server, then builds the dropdown and the list. It also wires every
 * button and dropdown for as long as the panel stays enabled. _curentDropDownData is the shared
 * state that every handler reads, and the dropdown's option order must match _listDropDownData.
 * The two selected-id sets are updated by list items through
 * GetHeroSelectType/OnHeroChangedSelectState and their equipment twins, and are read by the
 * withdraw requests.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class SubInventoryPanel : MonoBehaviourSingleton<SubInventoryPanel>
{
	public UnityEngine.UI.CustomText CountText;

	public UnityEngine.UI.CustomText MaxCountText;

	public UnityEngine.UI.Dropdown SubInventoryDropDown;

	public UnityEngine.UI.ExtendButton SubInventoryExpandButton;

	public SubInventoryPanel.ListContainer HeroContainer;

	public SubInventoryPanel.ListContainer EquipmentContainer;

	/// <summary>
	/// Rebuilt by UpdateUIDropDown; index i here is the dropdown option i, which the onValueChanged
	/// handler relies on when it indexes this list directly.
	/// </summary>
	private System.Collections.Generic.List<SubInventoryPanel.DropDownData> _listDropDownData = new System.Collections.Generic.List<SubInventoryPanel.DropDownData>();

	/// <summary>
	/// Sub-inventory currently shown; starts as hero sub-inventory 1 until ApplyData or the
	/// dropdown changes it.
	/// </summary>
	private SubInventoryPanel.DropDownData _curentDropDownData = new SubInventoryPanel.DropDownData(MyEnum.SubInventoryType.Hero, 1);

	/// <summary>
	/// Ids of heroes picked in the shown hero sub-inventory; sent as HeroIds on withdraw.
	/// </summary>
	private System.Collections.Generic.HashSet<string> _selectedHeroIds = new System.Collections.Generic.HashSet<string>();

	/// <summary>
	/// Ids of picked equipment; the equipment batch popup can replace this set object outright.
	/// </summary>
	private System.Collections.Generic.HashSet<string> _selectedEquipmentIds = new System.Collections.Generic.HashSet<string>();

	private void Awake()
	{
		// The panel starts hidden, so OnEnable's loading and subscriptions only run once something
		// activates it.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// param[0], when present, must be a MyEnum.SubInventoryType; the number is reset to 1 so the
	/// first sub-inventory of that type is picked. A null or empty array keeps the current choice
	/// and only rebuilds the dropdown.
	/// </summary>
	public void ApplyData(object[] param)
	{
		if (param != null && param.Length > 0)
		{
			_curentDropDownData.SubInventoryType = (MyEnum.SubInventoryType)param[0];
			_curentDropDownData.InventoryNumber = 1;
		}
		UpdateUIDropDown();
	}

	private void OnEnable()
	{
		// Selections never carry over from a previous time the panel was open.
		_selectedHeroIds.Clear();
		_selectedEquipmentIds.Clear();

		// Each subscription below uses TakeUntilDisable, so disabling the panel ends it and the
		// next OnEnable wires a fresh one.
		SubInventoryExpandButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				MyAccountInfo accountInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance;
				string confirmMessage;
				string title;
				string url;
				int cost;
				// The Hero, 1 values are placeholders; both branches overwrite them with the type
				// being expanded and the next number.
				SubInventoryPanel.DropDownData newDropDownData = new SubInventoryPanel.DropDownData(MyEnum.SubInventoryType.Hero, 1);
				// The type of the sub-inventory being viewed decides which kind is expanded; if
				// the maximum is reached a message is shown and no popup opens.
				if (_curentDropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero)
				{
					if (!accountInfo.HeroSubInventory.EnableExpand())
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AlreadyMaxHeroSubInventoryCount", new object[0]);
						return;
					}
					url = "/user/hero/sub-inventory/expand";
					newDropDownData.SubInventoryType = MyEnum.SubInventoryType.Hero;
					// The new sub-inventory takes the next number, e.g. with 3 hero
					// sub-inventories the new one is number 4, which becomes the selected entry
					// after purchase.
					newDropDownData.InventoryNumber = accountInfo.HeroSubInventory.SubInventoryCount.Value + 1;
					// The config entry names a magic gem cost row; GetCost turns it into the
					// amount shown in the confirm popup.
					cost = TableUtils.Tables.MagicGemCostInfo.GetCost(TableUtils.Tables.UserConfigInfo.GetStr("HeroSubInventoryAddMagicGemCost"));
					title = "{HeroSubInventoryExpand}";
					confirmMessage = Util.FormatTranslationString("HeroSubInventoryExpandConfirmMessage", new object[]
					{
						accountInfo.HeroSubInventory.SubInventoryCount.Value,
						accountInfo.HeroSubInventory.GetMaxSubInventoryCount()
					});
				}
				else
				{
					if (!accountInfo.EquipmentSubInventory.EnableExpand())
					{
						MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("AlreadyMaxEquipmentSubInventoryCount", new object[0]);
						return;
					}
					url = "/user/equipment/sub-inventory/expand";
					newDropDownData.SubInventoryType = MyEnum.SubInventoryType.Equipment;
					newDropDownData.InventoryNumber = accountInfo.EquipmentSubInventory.SubInventoryCount.Value + 1;
					cost = TableUtils.Tables.MagicGemCostInfo.GetCost(TableUtils.Tables.UserConfigInfo.GetStr("EquipmentSubInventoryAddMagicGemCost"));
					title = "{EquipmentSubInventoryExpand}";
					confirmMessage = Util.FormatTranslationString("EquipmentSubInventoryExpandConfirmMessage", new object[]
					{
						accountInfo.EquipmentSubInventory.SubInventoryCount.Value,
						accountInfo.EquipmentSubInventory.GetMaxSubInventoryCount()
					});
				}

				// Runs only if the player confirms; the POST carries no body because the server
				// side picks what to expand from the URL.
				System.Action onConfirm = () =>
				{
					MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request(url, BestHTTP.HTTPMethods.Post, null, true, false, true)
						.Subscribe(recvData =>
						{
							if (newDropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero)
							{
								// The local account copy is updated only after the server
								// succeeds; request errors go to ProcessRequestError and leave the
								// local state untouched.
								MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.OnAdded(newDropDownData.InventoryNumber);
							}
							else
							{
								MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.OnAdded(newDropDownData.InventoryNumber);
							}
							// Switching to the new entry before UpdateUIDropDown makes the rebuilt
							// dropdown select it.
							_curentDropDownData = newDropDownData;
							UpdateUIDropDown();
						}, new System.Action<System.Exception>(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError))
						.AddTo(this);
				};
				DialogManager.CreateCostConfirmPopup(title, confirmMessage, cost, MyEnum.CostType.MagicGem, onConfirm, null);
			})
			.AddTo(this);

		HeroContainer.WithDrawButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Withdrawing with nothing selected only shows a message; no request is sent.
				if (_selectedHeroIds.Count == 0)
				{
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("PleaseSelectHeroes", new object[0]);
					return;
				}
				SimpleJSON.JSONNode sendData = new SimpleJSON.JSONClass();
				SimpleJSON.JSONArray heroIds = new SimpleJSON.JSONArray();
				foreach (string heroId in _selectedHeroIds)
				{
					heroIds.Add(heroId);
				}
				// The server is told which hero sub-inventory to take the heroes from, together
				// with the selected ids.
				sendData["InventoryNumber"] = (SimpleJSON.JSONNode)_curentDropDownData.InventoryNumber;
				sendData["HeroIds"] = heroIds;
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/hero/withdraw", BestHTTP.HTTPMethods.Post, sendData, true, false, true)
					.TakeUntilDisable(this)
					.Subscribe(recvData =>
					{
						// false keeps selections still present in the reloaded list and drops ids
						// that left it.
						UpdateList(false);
						// A response without ChangedData.Heroes, or with an empty one, is treated
						// as the main hero inventory being full; any moved hero counts as success.
						if (!recvData.ContainsKey("ChangedData") || !recvData["ChangedData"].ContainsKey("Heroes") || recvData["ChangedData"]["Heroes"].Count <= 0)
						{
							MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("HeroInventoryFull", new object[0]);
						}
						else
						{
							MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("HeroBatchCompletePullHeroSubInventory", new object[0]);
						}
					})
					.AddTo(this);
			})
			.AddTo(this);

		EquipmentContainer.WithDrawButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				if (_selectedEquipmentIds.Count == 0)
				{
					// Same flow as the hero withdraw, using EquipmentIds and the Equipments entry
					// of ChangedData.
					MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoSelectedEquipments", new object[0]);
					return;
				}
				SimpleJSON.JSONNode sendData = new SimpleJSON.JSONClass();
				SimpleJSON.JSONArray equipmentIds = new SimpleJSON.JSONArray();
				foreach (string equipmentId in _selectedEquipmentIds)
				{
					equipmentIds.Add(equipmentId);
				}
				sendData["InventoryNumber"] = (SimpleJSON.JSONNode)_curentDropDownData.InventoryNumber;
				sendData["EquipmentIds"] = equipmentIds;
				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/equipment/withdraw", BestHTTP.HTTPMethods.Post, sendData, true, false, true)
					.Subscribe(recvData =>
					{
						UpdateList(false);
						// No Equipments under ChangedData, or an empty list, shows the
						// inventory-full message.
						if (!recvData.ContainsKey("ChangedData") || !recvData["ChangedData"].ContainsKey("Equipments") || recvData["ChangedData"]["Equipments"].Count <= 0)
						{
							MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentInventoryFull", new object[0]);
						}
						else
						{
							MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("EquipmentBatchCompletePullEquipmentSubInventory", new object[0]);
						}
					});
			})
			.AddTo(this);

		HeroContainer.BatchManageSelectPopupButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Called by the batch popup with the ticked filters; isIncludeHeroForMaterialTypes
				// needs at least two entries, index 0 for skill-reinforce material and index 1 for
				// transcendence material.
				System.Action<List<string>, List<string>, List<int>, List<bool>> onSelected = (checkedRarities, checkedRoles, checkedEvolveGrades, isIncludeHeroForMaterialTypes) =>
				{
					// The selection is rebuilt from scratch over the displayed heroes, so earlier
					// manual picks are dropped.
					_selectedHeroIds.Clear();
					for (int index = 0; index < HeroContainer.DisplayedLayout.ItemCount; index++)
					{
						HeroData heroData = HeroContainer.DisplayedLayout.GetUsingItemByIndex<AllHeroListItem>(index).HeroData;
						bool rarityMatched = checkedRarities.Contains(heroData.GetHeroRarityTypeAsString());
						bool roleMatched = checkedRoles.Contains(heroData.GetHeroRoleTypeAsString());
						bool evolveGradeMatched = checkedEvolveGrades.Contains(heroData.EvolveGrade.Value);
						bool materialTypeMatched;
						// A hero matches on material when its type is allowed by a ticked flag, or
						// when it has no material type at all. For example, a SkillReinforce hero
						// with flag 0 unticked falls to the last branch and is excluded, because
						// its type is not None.
						if (isIncludeHeroForMaterialTypes[0] && heroData.MaterialType == MyEnum.HeroMaterialType.SkillReinforce)
						{
							materialTypeMatched = true;
						}
						else if (isIncludeHeroForMaterialTypes[1] && Util.IsHeroMaterialTypeTranscendence(heroData.MaterialType))
						{
							materialTypeMatched = true;
						}
						else
						{
							materialTypeMatched = heroData.MaterialType == MyEnum.HeroMaterialType.None;
						}
						// A hero is selected only if all four filters match.
						if (rarityMatched && roleMatched && evolveGradeMatched && materialTypeMatched)
						{
							_selectedHeroIds.Add(heroData.HeroId);
						}
					}
					// A second pass is needed because items only redraw their select state after
					// the whole set is final.
					for (int index = 0; index < HeroContainer.DisplayedLayout.ItemCount; index++)
					{
						HeroContainer.DisplayedLayout.GetUsingItemByIndex<AllHeroListItem>(index).UpdateSelectType();
					}
					UpdateSelectedHeroCount();
				};

				// The popup receives the heroes currently in the layout, i.e. the shown
				// sub-inventory.
				List<HeroData> heroDataList = new List<HeroData>();
				for (int i = 0; i < HeroContainer.DisplayedLayout.ItemCount; i++)
				{
					heroDataList.Add(HeroContainer.DisplayedLayout.GetUsingItemByIndex<AllHeroListItem>(i).HeroData);
				}
				PopupWindow.PopupCreateData createData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON, null, false, false, MyEnum.OneHeroRewardEffectType.None, 0f, 0f, null, true, true, true, true);
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("HeroBatchManageSelectPopup", "{HeroBatchSelection}", new object[]
				{
					onSelected,
					HeroBatchManageSelectPopup.ParentType.AllHeroList,
					heroDataList
				}, createData, true);
			})
			.AddTo(this);

		EquipmentContainer.BatchManageSelectPopupButton.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				System.Action<HashSet<string>> onSelected = selectedEquipmentIds =>
				{
					// The popup's set becomes the selection itself, so later item toggles edit
					// that set object.
					_selectedEquipmentIds = selectedEquipmentIds;
					for (int index = 0; index < EquipmentContainer.DisplayedLayout.ItemCount; index++)
					{
						EquipmentContainer.DisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(index).UpdateSelectType();
					}
					UpdateSelectedEquipmentCount();
				};
				PopupWindow.PopupCreateData createData = new PopupWindow.PopupCreateData(MyEnum.POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON, null, false, false, MyEnum.OneHeroRewardEffectType.None, 0f, 0f, null, true, true, true, true);
				MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentBatchSelectPopup", "{EquipmentBatchSelection}", new object[]
				{
					onSelected,
					EquipmentBatchSelectPopup.ParentType.AllEquipmentList,
					MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.GetDataList(_curentDropDownData.InventoryNumber)
				}, createData, true);
			})
			.AddTo(this);

		SubInventoryDropDown.onValueChanged.AsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				// Guards the negative value set by UpdateUIDropDown and any index outside the
				// rebuilt list.
				if (SubInventoryDropDown.value < 0 || SubInventoryDropDown.value >= _listDropDownData.Count)
				{
					return;
				}
				_curentDropDownData = _listDropDownData[SubInventoryDropDown.value];
				if (_curentDropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero)
				{
					// The expand button's state follows the kind of sub-inventory now selected.
					SubInventoryExpandButton.interactable = MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.EnableExpand();
				}
				else
				{
					SubInventoryExpandButton.interactable = MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.EnableExpand();
				}
				// true clears the selection, since picks from another sub-inventory do not apply
				// to this one.
				UpdateList(true);
			})
			.AddTo(this);

		// Both sub-inventories contribute their data requests; only when all of them complete are
		// the dropdown and list built, so counts and lists come from loaded data.
		List<System.IObservable<SimpleJSON.JSONNode>> requests = new List<System.IObservable<SimpleJSON.JSONNode>>();
		requests.AddRange(MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.RequestAllData_AsObservable());
		requests.AddRange(MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.RequestAllData_AsObservable());
		Observable.WhenAll(requests).Subscribe(_ =>
		{
			UpdateUIDropDown();
			UpdateList(true);
		});

		// Any change to either sub-inventory (e.g. an expansion) rebuilds the dropdown so option
		// texts and counts stay current.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.Changed
			.TakeUntilDisable(this)
			.Subscribe(_ => UpdateUIDropDown())
			.AddTo(this);

		MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.Changed
			.TakeUntilDisable(this)
			.Subscribe(_ => UpdateUIDropDown())
			.AddTo(this);
	}

	/// <summary>
	/// Only the container for the current type is shown, and only that list is reloaded.
	/// </summary>
	private void UpdateList(bool bInitSelected = true)
	{
		HeroContainer.Container.SetActive(_curentDropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero);
		EquipmentContainer.Container.SetActive(_curentDropDownData.SubInventoryType == MyEnum.SubInventoryType.Equipment);
		if (_curentDropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero)
		{
			UpdateHeroList(_curentDropDownData.InventoryNumber, bInitSelected);
		}
		else
		{
			UpdateEquipmentList(_curentDropDownData.InventoryNumber, bInitSelected);
		}
	}

	/// <summary>
	/// bInitSelected true clears the hero selection; false keeps only ids still in this
	/// sub-inventory.
	/// </summary>
	private void UpdateHeroList(int inventoryNumber, bool bInitSelected = true)
	{
		List<SimpleJSON.JSONNode> dataList = MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.GetDataList(inventoryNumber);
		// Ids are read from each entry's Id field. With selected {a, b}, after a withdraw leaves
		// only b, the selection becomes {b}.
		HashSet<string> existingIds = new HashSet<string>(dataList.Select(data => data["Id"].Value));
		// Pooled items are released before reuse so the layout holds exactly this sub-inventory's
		// heroes.
		HeroContainer.DisplayedLayout.ReleaseAll();
		for (int i = 0; i < dataList.Count; i++)
		{
			AllHeroListItem item = HeroContainer.DisplayedLayout.Get<AllHeroListItem>(true);
			HeroData heroData = new HeroData(dataList[i]);
			// The item gets the panel's lookup and toggle callbacks, which tie its selection state
			// to _selectedHeroIds.
			item.SetData(heroData, i, false, heroData.UpdatedAt, GetHeroSelectType, OnHeroChangedSelectState);
		}
		if (bInitSelected)
		{
			_selectedHeroIds.Clear();
		}
		else
		{
			_selectedHeroIds.RemoveWhere(id => !existingIds.Contains(id));
		}
		// Refreshes the visible items after selections have been pruned or cleared.
		HeroContainer.DisplayedLayout.UpdateDisplayedItems();
		UpdateHeroCount();
		UpdateSelectedHeroCount();
	}

	private void UpdateHeroCount()
	{
		// CountText and MaxCountText are shared by both kinds; whichever list was reloaded last
		// writes them.
		CountText.text = HeroContainer.DisplayedLayout.ItemCount.ToString();
		// The maximum is the per-sub-inventory slot count, not the number of sub-inventories.
		MaxCountText.text = MonoBehaviourSingleton<MyAccountInfo>.Instance.HeroSubInventory.GetSlotCount().ToString();
	}

	private void UpdateEquipmentCount()
	{
		CountText.text = EquipmentContainer.DisplayedLayout.ItemCount.ToString();
		MaxCountText.text = MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.GetSlotCount().ToString();
	}

	/// <summary>
	/// Mirrors UpdateHeroList; items get the raw JSON entry rather than a wrapped data object.
	/// </summary>
	private void UpdateEquipmentList(int inventoryNumber, bool bInitSelected = true)
	{
		List<SimpleJSON.JSONNode> dataList = MonoBehaviourSingleton<MyAccountInfo>.Instance.EquipmentSubInventory.GetDataList(inventoryNumber);
		HashSet<string> existingIds = new HashSet<string>(dataList.Select(data => data["Id"].Value));
		EquipmentContainer.DisplayedLayout.ReleaseAll();
		for (int i = 0; i < dataList.Count; i++)
		{
			AllEquipmentListItem item = EquipmentContainer.DisplayedLayout.Get<AllEquipmentListItem>(true);
			item.SetData(dataList[i], GetEquipmentSelectType, OnEquipmentChangedSelectState, true);
		}
		if (bInitSelected)
		{
			_selectedEquipmentIds.Clear();
		}
		else
		{
			_selectedEquipmentIds.RemoveWhere(id => !existingIds.Contains(id));
		}
		EquipmentContainer.DisplayedLayout.UpdateDisplayedItems();
		UpdateEquipmentCount();
		UpdateSelectedEquipmentCount();
	}

	/// <summary>
	/// Items ask this to know how to draw themselves; an id absent from the set is Selectable.
	/// </summary>
	public MyEnum.AllHeroItem_SelectType GetHeroSelectType(string heroId)
	{
		if (_selectedHeroIds.Contains(heroId))
		{
			return MyEnum.AllHeroItem_SelectType.Selected;
		}
		return MyEnum.AllHeroItem_SelectType.Selectable;
	}

	/// <summary>
	/// Items call this when tapped; any type other than Selected removes the id, and the count
	/// label is refreshed.
	/// </summary>
	public void OnHeroChangedSelectState(string heroId, MyEnum.AllHeroItem_SelectType selectType)
	{
		if (selectType == MyEnum.AllHeroItem_SelectType.Selected)
		{
			_selectedHeroIds.Add(heroId);
		}
		else
		{
			_selectedHeroIds.Remove(heroId);
		}
		UpdateSelectedHeroCount();
	}

	/// <summary>
	/// Equipment twin of GetHeroSelectType, reading _selectedEquipmentIds.
	/// </summary>
	public MyEnum.AllEquipmentItem_SelectType GetEquipmentSelectType(string equipmentId)
	{
		if (_selectedEquipmentIds.Contains(equipmentId))
		{
			return MyEnum.AllEquipmentItem_SelectType.Selected;
		}
		return MyEnum.AllEquipmentItem_SelectType.Selectable;
	}

	/// <summary>
	/// Adding an id already present or removing one that is absent leaves the set unchanged.
	/// </summary>
	public void OnEquipmentChangedSelectState(string equipmentId, MyEnum.AllEquipmentItem_SelectType selectType)
	{
		if (selectType == MyEnum.AllEquipmentItem_SelectType.Selected)
		{
			_selectedEquipmentIds.Add(equipmentId);
		}
		else
		{
			_selectedEquipmentIds.Remove(equipmentId);
		}
		UpdateSelectedEquipmentCount();
	}

	public void UpdateSelectedHeroCount()
	{
		// The translation key receives the selected count as its only argument.
		HeroContainer.SelectedCountText.SetText("{SelectedHeroCount}", new object[] { _selectedHeroIds.Count });
	}

	public void UpdateSelectedEquipmentCount()
	{
		EquipmentContainer.SelectedCountText.SetText("{SelectedEquipmentCount}", new object[] { _selectedEquipmentIds.Count });
	}

	private void UpdateUIDropDown()
	{
		MyAccountInfo accountInfo = MonoBehaviourSingleton<MyAccountInfo>.Instance;
		// Hero entries come first, numbered from 1, then equipment entries. With 2 hero and 3
		// equipment sub-inventories, options 0–1 are hero 1–2 and options 2–4 are equipment 1–3.
		_listDropDownData.Clear();
		for (int number = 1; number <= accountInfo.HeroSubInventory.SubInventoryCount.Value; number++)
		{
			_listDropDownData.Add(new SubInventoryPanel.DropDownData(MyEnum.SubInventoryType.Hero, number));
		}
		for (int number = 1; number <= accountInfo.EquipmentSubInventory.SubInventoryCount.Value; number++)
		{
			_listDropDownData.Add(new SubInventoryPanel.DropDownData(MyEnum.SubInventoryType.Equipment, number));
		}

		// Stays 0 if the current entry is not in the rebuilt list, so the first option is chosen.
		int selectedIndex = 0;
		SubInventoryDropDown.ClearOptions();
		foreach (SubInventoryPanel.DropDownData dropDownData in _listDropDownData)
		{
			// The overloaded operator with a null right side is a plain null test; this only takes
			// over when nothing is selected.
			if (_curentDropDownData == null)
			{
				_curentDropDownData = dropDownData;
			}
			// Option text is the translated name with its number, then "(items/slots)" for that
			// sub-inventory.
			string optionText = Util.FormatTranslationString(dropDownData.Namekey, new object[] { dropDownData.InventoryNumber });
			if (dropDownData.SubInventoryType == MyEnum.SubInventoryType.Hero)
			{
				optionText += " (" + accountInfo.HeroSubInventory.GetDataCount(dropDownData.InventoryNumber).ToString() + "/" + accountInfo.HeroSubInventory.GetSlotCount().ToString() + ")";
			}
			else
			{
				optionText += " (" + accountInfo.EquipmentSubInventory.GetDataCount(dropDownData.InventoryNumber).ToString() + "/" + accountInfo.EquipmentSubInventory.GetSlotCount().ToString() + ")";
			}
			SubInventoryDropDown.options.Add(new UnityEngine.UI.Dropdown.OptionData(optionText));
			// Comparison is by type and number, so a fresh DropDownData still matches the current
			// one. With current Equipment 2 in the example above, selectedIndex becomes 3.
			if (_curentDropDownData != null && _curentDropDownData == dropDownData)
			{
				selectedIndex = SubInventoryDropDown.options.Count - 1;
			}
		}
		// The onValueChanged handler ignores a negative value, so the first assignment loads
		// nothing; the assignment of selectedIndex is the one the handler acts on to set the
		// current entry, the expand button and the list.
		SubInventoryDropDown.value = -1;
		SubInventoryDropDown.value = selectedIndex;
	}

	/// <summary>
	/// Identifies one sub-inventory by kind and number; Namekey is the translation key for its
	/// dropdown label.
	/// </summary>
	private class DropDownData
	{
		public MyEnum.SubInventoryType SubInventoryType;

		public int InventoryNumber;

		public DropDownData(MyEnum.SubInventoryType subInventoryType, int inventoryNumber)
		{
			SubInventoryType = subInventoryType;
			InventoryNumber = inventoryNumber;
			if (subInventoryType == MyEnum.SubInventoryType.Hero)
			{
				Namekey = "HeroSubInventoryName";
			}
			else
			{
				Namekey = "EquipmentSubInventoryName";
			}
		}

		public string Namekey { get; private set; }

		/// <summary>
		/// Equality is by value on type and number; a null right side is equal only to a null left
		/// side. Equals and GetHashCode are not overridden, so collections still compare
		/// references.
		/// </summary>
		public static bool operator ==(SubInventoryPanel.DropDownData lhs, SubInventoryPanel.DropDownData rhs)
		{
			if (object.ReferenceEquals(rhs, null))
			{
				return object.ReferenceEquals(lhs, null);
			}
			return lhs.SubInventoryType == rhs.SubInventoryType && lhs.InventoryNumber == rhs.InventoryNumber;
		}

		public static bool operator !=(SubInventoryPanel.DropDownData lhs, SubInventoryPanel.DropDownData rhs)
		{
			return !(lhs == rhs);
		}
	}

	/// <summary>
	/// One serialized group per list kind: the container to show or hide, its batch-select and
	/// withdraw buttons, its selected-count label and the pooled layout.
	/// </summary>
	[System.Serializable]
	public struct ListContainer
	{
		public UnityEngine.GameObject Container;

		public UnityEngine.UI.ExtendButton BatchManageSelectPopupButton;

		public UnityEngine.UI.CustomText SelectedCountText;

		public UnityEngine.UI.ExtendButton WithDrawButton;

		public DisplayedLayout DisplayedLayout;
	}
}
