/*
 * Shows one owned seal as a list row and decides what placing it into a chosen slot would do. Init
 * reads the seal's table rows and scans the seals already equipped, then picks a Type. From that
 * Type it switches on the matching info object, the disabled overlay and the button's interactable
 * flag. It also stores the expected stat type and value for Put, Change and Reclamate. While the
 * object is enabled, clicks are passed to the callback given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UniRx;

public partial class EquipmentSealListItem : MonoBehaviour
{
	#region SerializeField

	public PrefabAttacher PropertyIconAttacher = null;
	public CustomText Name = null;
	public CustomText Desc = null;
	public GameObject TypeInfoPut = null;
	public GameObject TypeInfoReclamate = null;
	public GameObject TypeInfoChange = null;
	public GameObject TypeInfoDuplication = null;
	public GameObject TypeInfoAlreadyMaxValue = null;
	public GameObject Disabled = null;
	public GameObject Selected = null;

	#endregion // SerializeField



	#region Var

	/// <summary>
	/// Cached in Awake; its interactable flag, set by Init, is what Selectable reports.
	/// </summary>
	private ExtendButton _Button;
	private JSONNode _jEquipmentSealData;
	private Action<EquipmentSealListItem> _TrySelect;

	#endregion // Var


	#region Property

	public Type StatusType { get; private set; }
	public string Id { get { return _jEquipmentSealData["Id"].Value; } }
	/// <summary>
	/// Filled by Init only for Put, Change and Reclamate; it is an empty string otherwise, and
	/// ExpectationSealValue is 0.
	/// </summary>
	public string ExpectationSealType { get; private set; }
	public float ExpectationSealValue { get; private set; }
	/// <summary>
	/// True when Reclamate would exceed the type's MaxStatValue, so ExpectationSealValue was
	/// clamped.
	/// </summary>
	public bool IsOverMaxValue { get; private set; }
	public bool Selectable { get { return _Button.interactable; } }

	#endregion // Property


	private void Awake()
	{
		_Button = GetComponent<ExtendButton>();
	}

	private void OnEnable()
	{
		// TakeUntilDisable ends the subscription on disable, so each OnEnable adds one click
		// handler.
		_Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ => _TrySelect(this)).AddTo(this);
	}

	public void SetSelected(bool bSelected)
	{
		if (Selected != null)
		{
			Selected.SetActive(bSelected);
		}
	}

	public void Init(JSONNode jEquipmentSealData, string slotColor, int selectedSlot, JSONArray currentSealsData, Action<EquipmentSealListItem> trySelect)
	{
		_jEquipmentSealData = jEquipmentSealData;
		_TrySelect = trySelect;

		string sealId = jEquipmentSealData["Index"].Value;
		JSONNode jSealInfoData = TableUtils.Tables.EquipmentSealInfo.Get(sealId);
		JSONNode jSealTypeInfoData = TableUtils.Tables.EquipmentSealTypeInfo.Get(jSealInfoData["SealType"].Value);

		var propertyIcon = PropertyIconAttacher.Get<PropertyIcon>();
		propertyIcon.EnableClickTooltip = false;
		propertyIcon.Init("EquipmentSeal", sealId, jEquipmentSealData["Count"].AsInt, MyEnum.RareEffectType.Default);
		Name.SetText(jSealInfoData["Name"].Value);
		Desc.SetText(Util.GetEquipmentSealStatValueString(jSealInfoData["SealType"].Value, jSealInfoData["StatValue"].AsFloat, true, false, false, false, true));

		string currentSealColor = jSealInfoData["SealColor"].Value;
		string currentSealType = jSealInfoData["SealType"].Value;


		StatusType = Type.None;
		JSONNode jWillEquipSealData = null;
		bool bHasSlotAlready = false;
		// If several entries share selectedSlot, the last one wins; a same-type seal in any other
		// slot marks duplication.
		foreach (JSONNode jEquipSealData in currentSealsData)
		{
			if (jEquipSealData["Slot"].AsInt == selectedSlot)
			{
				jWillEquipSealData = jEquipSealData;
			}
			if (jEquipSealData["Slot"].AsInt != selectedSlot && jEquipSealData["Type"].Value == currentSealType)
			{
				bHasSlotAlready = true;
			}
		}

		// Checks run in priority order: colour mismatch beats duplication, which beats the
		// empty-slot Put case.
		if (slotColor != currentSealColor)
		{
			StatusType = Type.Disable_MissMatchSealColor;
		}
		else if (bHasSlotAlready)
		{
			StatusType = Type.Disable_Duplication;
		}
		else if (jWillEquipSealData == null)
		{
			StatusType = Type.Put;
		}
		else if (jWillEquipSealData["Type"].Value == currentSealType)
		{
			if (jWillEquipSealData["Value"].AsFloat >= jSealTypeInfoData["MaxStatValue"].AsFloat)
			{
				StatusType = Type.Disable_AlreadyMaxValue;
			}
			else
			{
				StatusType = Type.Reclamate;
			}
		}
		else
		{
			StatusType = Type.Change;
		}

		TypeInfoPut.SetActive(StatusType == Type.Put);
		TypeInfoReclamate.SetActive(StatusType == Type.Reclamate);
		TypeInfoChange.SetActive(StatusType == Type.Change);
		TypeInfoDuplication.SetActive(StatusType == Type.Disable_Duplication);
		TypeInfoAlreadyMaxValue.SetActive(StatusType == Type.Disable_AlreadyMaxValue);

		// MissMatchSealColor has no info object of its own, so only this overlay marks it.
		Disabled.SetActive(StatusType == Type.Disable_Duplication || StatusType == Type.Disable_AlreadyMaxValue || StatusType == Type.Disable_MissMatchSealColor);
		Selected.SetActive(false);

		_Button.interactable = StatusType == Type.Put || StatusType == Type.Reclamate || StatusType == Type.Change;

		ExpectationSealType = string.Empty;
		ExpectationSealValue = 0f;
		IsOverMaxValue = false;
		switch (StatusType)
		{
			case Type.Put:
			case Type.Change:
				ExpectationSealType = jSealInfoData["SealType"].Value;
				ExpectationSealValue = jSealInfoData["StatValue"].AsFloat;
				break;
			case Type.Reclamate:
				ExpectationSealType = jSealInfoData["SealType"].Value;
				// Example: equipped 8 plus seal 5 against MaxStatValue 10 gives 13, clamped to 10
				// with IsOverMaxValue true.
				ExpectationSealValue = jWillEquipSealData["Value"].AsFloat + jSealInfoData["StatValue"].AsFloat;
				if (ExpectationSealValue > jSealTypeInfoData["MaxStatValue"].AsFloat)
				{
					ExpectationSealValue = jSealTypeInfoData["MaxStatValue"].AsFloat;
					IsOverMaxValue = true;
				}
				break;
			default:
				break;
		}
	}
}
