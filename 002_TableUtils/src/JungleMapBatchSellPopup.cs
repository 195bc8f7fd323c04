/*
 * Builds a popup where the player picks jungle map difficulties and evolve grades, then sells
 * every inventory map that matches both selections in one request. OnEnable fills two toggle lists
 * from saved account strings, falling back to config defaults, and subscribes each toggle to
 * UpdateUI. UpdateUI rebuilds the checked lists, filters the inventory into
 * _extractedJungleMapDatas, shows the count and saves the toggle states. The sell handler reads
 * that cached list, so UpdateUI must run before any click; the last call in OnEnable makes sure of
 * this.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class JungleMapBatchSellPopup : PopupBase
{
	public TileList DifficultyToggleTileList;
	public TileList EvolveGradeTileList;
	public CustomText DescText;
	public ExtendButton BatchSellButton;
	public ExtendButton CancelButton;

	/// <summary>
	/// Hold the names of checked toggles (difficulty enum names, grade numbers as text), rebuilt on
	/// every UpdateUI and compared with table string values.
	/// </summary>
	private List<string> _checkedDifficulties = new List<string>();
	private List<string> _checkedEvolveGrades = new List<string>();
	private List<Toggle> _toggles;
	/// <summary>
	/// Inventory map nodes that pass both filters; this is what the sell button sends.
	/// </summary>
	private List<JSONNode> _extractedJungleMapDatas;

	void OnEnable()
	{
		var defaultOptions = TableUtils.Tables.UserConfigInfo.GetJson("JungleMapSellDefaultOptions");
		var defaultDifficulty = defaultOptions["Difficulty"].Value;
		var defaultEvolveGrade = defaultOptions["EvolveGrade"].Value;
		// Saved value is a backtick-separated list of booleans, e.g. "True`False" gives [true,
		// false]; the config default is used when nothing has been saved.
		var lastDifficultySetting = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_JungleMapBatchSell_DifficultyToggles", defaultDifficulty).Split('`').Select(bool.Parse).ToList();
		var lastEvolveGradeSetting = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_JungleMapBatchExtract_EvolveGradeToggles", defaultEvolveGrade).Split('`').Select(bool.Parse).ToList();
		var defaultDifficultyToggles = defaultDifficulty.Split('`').Select(bool.Parse).ToList();
		var defaultEvolveGradeToggles = defaultEvolveGrade.Split('`').Select(bool.Parse).ToList();

		// Difficulty
		DifficultyToggleTileList.Clear();
		DifficultyToggleTileList.Init();

		var allPossibleDifficulties = new List<MyEnum.JungleMapDifficulty>
		{
			MyEnum.JungleMapDifficulty.Normal,
			MyEnum.JungleMapDifficulty.Expert,
		};

		// Kept apart from i so the toggles stay packed in the tile list when Expert is skipped,
		// while i still indexes the saved and default lists.
		var toggleIndex = 0;
		for (int i = 0; i < allPossibleDifficulties.Count; i++)
		{
			var difficulty = allPossibleDifficulties[i];
			// Expert is offered only when the menu unlock condition holds; otherwise only the
			// Normal toggle is created.
			if (difficulty == MyEnum.JungleMapDifficulty.Expert
				&& !MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("ChangeFreeMapDifficultyButton_Hide", false))
			{
				continue;
			}

			var dToggle = DifficultyToggleTileList.GetItem<Toggle>(toggleIndex);
			dToggle.name = difficulty.ToString();

			dToggle.GetComponentInChildren<CustomText>().SetText("{JungleMap_Difficulty_" + dToggle.name + "}");
			// Source order: saved value, then config default, then off.
			if (i < lastDifficultySetting.Count)
			{
				// 1. 기존 세팅에서 불러옴
				dToggle.isOn = lastDifficultySetting[i];
			}
			else if (i < defaultDifficultyToggles.Count)
			{
				// 2. 기존 세팅은 안되고 디폴트 세팅에서 불러옴
				dToggle.isOn = defaultDifficultyToggles[i];
			}
			else
			{
				dToggle.isOn = false;
			}

			toggleIndex++;
		}

		DifficultyToggleTileList.UpdateLayout();

		// EvolveGrade
		EvolveGradeTileList.Clear();
		EvolveGradeTileList.Init();

		// Six grade toggles in descending order: i=0 is named "6" and i=5 is "1", so saved entry 0
		// belongs to grade 6.
		for (int i = 0; i < 6; i++)
		{
			var eToggle = EvolveGradeTileList.GetItem<Toggle>(i);
			eToggle.name = (6 - i).ToString();

			eToggle.GetComponentInChildren<CustomText>().SetText("{NumberForJungleMapGrade}", eToggle.name);
			if (i < lastEvolveGradeSetting.Count)
			{
				// 1. 기존 세팅에서 불러옴
				eToggle.isOn = lastEvolveGradeSetting[i];
			}
			else if (i < defaultEvolveGradeToggles.Count)
			{
				// 2. 기존 세팅은 안되고 디폴트 세팅에서 불러옴
				eToggle.isOn = defaultEvolveGradeToggles[i];
			}
			else
			{
				eToggle.isOn = false;
			}
		}

		EvolveGradeTileList.UpdateLayout();

		// Events
		_toggles = DifficultyToggleTileList.GetComponentsInChildren<Toggle>().ToList();
		_toggles.AddRange(EvolveGradeTileList.GetComponentsInChildren<Toggle>().ToList());

		for (int i = 0, n = _toggles.Count(); i < n; i++)
		{
			var toggle = _toggles[i];
			// TakeUntilDisable ends each subscription on disable, so reopening the popup does not
			// stack handlers.
			toggle.onValueChanged.AsObservable().TakeUntilDisable(this).Subscribe(_ => UpdateUI()).AddTo(this);
		}

		CancelButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => ClosePopup()).AddTo(this);

		BatchSellButton.onClick.AsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			// With no matching maps, a message is shown and no request is sent.
			if (_extractedJungleMapDatas.Count == 0)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessage("NoJungleMapsToSell");
				return;
			}

			System.Action sellAction = () =>
			{
				var request = new JSONClass();
				var productIds = new JSONArray();
				// Request body is {"ProductIds": [...]} with each map's Id.
				_extractedJungleMapDatas.ForEach(map => productIds.Add(map["Id"].Value));
				request["ProductIds"] = productIds;

				MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/products/sell", BestHTTP.HTTPMethods.Post, request)
					.TakeUntilDisable(this)
					.Subscribe(data =>
					{
						DialogManager.CreateCommonRewardPopup(
							"{JungleMap_RewardPopup_Title}",
							string.Empty,
							data,
							false,
							MyEnum.GetBySomeWhereType.ProductSell.ToString());

						ClosePopup();
					}, MonoBehaviourSingleton<HTTPNetworkManager>.Instance.ProcessRequestError)
					.AddTo(this);
			};

			// Confirmation is asked if any selected map is Expert or higher or has grade 5 or
			// more, and the loop stops at the first such map. A lone Normal grade 4 map sells at
			// once, while a Normal grade 5 map prompts first.
			var isConfirmMessageNeeded = false;

			foreach (var map in _extractedJungleMapDatas)
			{
				var mapInfo = TableUtils.Tables.JungleMapInfo.Get(map["Index"].Value);
				var difficulty = Util.ToEnum<MyEnum.JungleMapDifficulty>(mapInfo["Difficulty"].Value);
				var grade = mapInfo["EvolveGrade"].AsInt;

				if (difficulty >= MyEnum.JungleMapDifficulty.Expert || grade >= 5)
				{
					isConfirmMessageNeeded = true;
					break;
				}
			}

			if (isConfirmMessageNeeded)
			{
				MonoBehaviourSingleton<DialogManager>.Instance.CreateMessageWithAction(
					"JungleMapBatchSellConfirmMessage",
					sellAction);
			}
			else
			{
				sellAction();
			}
		}).AddTo(this);

		UpdateUI();
	}

	void UpdateUI()
	{
		_checkedDifficulties.Clear();
		_checkedEvolveGrades.Clear();

		var difficultyStringListForSave = new List<string>();
		var evolveGradeStringListForSave = new List<string>();

		foreach (var toggle in _toggles)
		{
			// Save strings follow child order, which matches the index used when loading.
			if (toggle.transform.parent == DifficultyToggleTileList.transform)
			{
				if (toggle.isOn)
				{
					_checkedDifficulties.Add(toggle.name);
				}

				difficultyStringListForSave.Add(toggle.isOn.ToString());
			}

			if (toggle.transform.parent == EvolveGradeTileList.transform)
			{
				if (toggle.isOn)
				{
					_checkedEvolveGrades.Add(toggle.name);
				}

				evolveGradeStringListForSave.Add(toggle.isOn.ToString());
			}
		}

		var allMap = MonoBehaviourSingleton<MyAccountInfo>.Instance.InventoryJungleMaps.Value.Childs.ToList();

		// A map is kept only when both its table Difficulty and EvolveGrade strings match checked
		// toggle names; if either list is empty the result is empty.
		_extractedJungleMapDatas = allMap.Where(map =>
				_checkedDifficulties.Contains(TableUtils.Tables.JungleMapInfo.Get(map["Index"].Value)["Difficulty"].Value)
				&& _checkedEvolveGrades.Contains(TableUtils.Tables.JungleMapInfo.Get(map["Index"].Value)["EvolveGrade"].Value)
		).ToList();

		DescText.SetText("{NumberOfTotal}", _extractedJungleMapDatas.Count());

		// Saved on every change so the next opening restores these states.
		MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(
			"Setting_JungleMapBatchSell_DifficultyToggles", string.Join("`",
				difficultyStringListForSave.ToArray()));

		MonoBehaviourSingleton<MyAccountInfo>.Instance.SetString(
			"Setting_JungleMapBatchExtract_EvolveGradeToggles", string.Join("`",
				evolveGradeStringListForSave.ToArray()));
	}
}
