/*
 * A UI slot on the seal management screen shows either an empty placeholder for a seal color or
 * the stat of the seal placed in it, and plays short feedback when that seal changes. Init stores
 * the slot number, color, seal data and selection callback, then redraws. While enabled, clicks
 * pass this item to that callback. OnChanged works out how much the stat rose, swaps in the new
 * data, redraws, and starts a one-second coroutine that shows effects and a floating message
 * cloned from a prefab.
 */
using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSealSlotItem_ForManageSeal : MonoBehaviour {
	public Image Image;
	public CustomText StatName;
	public CustomText StatValue;
	public Image Selected;
	
	public GameObject EffectForImage;
	public GameObject EffectForText_Normal;
	public GameObject EffectForText_Jackpot;
	public CustomText PrefabChangedValueText;
	public CustomText PrefabSuccessMessageText;

	private ExtendButton Button;
	/// <summary>
	/// Called with this item on each click; when null, clicks do nothing.
	/// </summary>
	private Action<EquipmentSealSlotItem_ForManageSeal> TrySelect;
	/// <summary>
	/// True from the start of an effect until its one-second wait ends; changes arriving meanwhile
	/// still redraw but show no effect.
	/// </summary>
	private bool isPlayingChangedEffect = false;
	private JSONNode _jSealData;
	private string _sealColorOfSelectedSlot;

	public int Slot { get; private set; }

	private void Awake()
	{
		Button = GetComponent<ExtendButton>();
		EffectForImage.SetActive(false);
		EffectForText_Normal.SetActive(false);
		// The prefab texts stay hidden; only their clones are shown.
		MyExtensionMethods.SetActive(PrefabChangedValueText, false);
		MyExtensionMethods.SetActive(PrefabSuccessMessageText, false);
	}

	private void OnEnable()
	{
		if (Button != null)
		{
			// TakeUntilDisable ends the subscription on disable, so each OnEnable adds exactly one
			// live subscription and clicks are not handled twice after re-enabling.
			Button.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					TrySelect?.Invoke(this);
				})
				.AddTo(this);
		}
	}

	public void SetSelected(bool bSelected)
	{
		if (Selected != null)
		{
			Selected.SetActive(bSelected);
		}
	}

	public void Init(int slot, string sealColor, JSONNode jSealData = null, Action<EquipmentSealSlotItem_ForManageSeal> trySelect = null, bool isReset = false)
	{
		Slot = slot;
		TrySelect = trySelect;
		_jSealData = jSealData;
		_sealColorOfSelectedSlot = sealColor;
		UpdateUI();

		isPlayingChangedEffect = false;
		Selected.SetActive(false);
		EffectForImage.SetActive(false);
		EffectForText_Normal.SetActive(false);
	}

	public void OnChanged(bool bJackpot, JSONNode jNewSealData)
	{
		double deltaValue = 0f;
		// Same type: the delta is the difference, e.g. 0.05 to 0.08 gives 0.03. Empty slot or a
		// different type: the delta is the whole new value.
		if (_jSealData != null && jNewSealData["Type"].Value == _jSealData["Type"].Value)
		{
			deltaValue = jNewSealData["Value"].AsDouble - _jSealData["Value"].AsDouble;
		}
		else
		{
			deltaValue = jNewSealData["Value"].AsDouble;
		}
		
		_jSealData = jNewSealData;
		UpdateUI();
		PlayChangedEffect(bJackpot, deltaValue);
	}

	private void UpdateUI()
	{
		if (_jSealData == null)
		{
			string imageName = ResourceManager.GetEquipmentSealImagePath() + $"Seal_{_sealColorOfSelectedSlot}";
			// A sprite is loaded only when none is set or its name differs from the target path.
			if (!string.IsNullOrEmpty(imageName) &&
			    (Image.sprite == null || Image.sprite.name != imageName))
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imageName, Image, MyEnum.RESOURCE_GROUP.USE_INSTANT);
				Image.enabled = true;
			}
			else
			{
				Image.enabled = false;
			}
			
			// Empty slot: the message gets the translation key of the slot's color as its
			// argument.
			StatName.SetText("{EquipmentSealSlot_EmptyMessage}", $"{{EquipmentSealColor_{_sealColorOfSelectedSlot}}}");
			StatValue.SetText(string.Empty);
		}
		else
		{
			string type = _jSealData["Type"].Value;
			float value = _jSealData["Value"].AsFloat;
			
			JSONNode jSealInfo = TableUtils.Tables.EquipmentSealTypeInfo.Get(type);
			string imageName = ResourceManager.GetEquipmentSealImagePath() + jSealInfo["ImageName"].Value;
			if (!string.IsNullOrEmpty(imageName) &&
			    (Image.sprite == null || Image.sprite.name != imageName))
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imageName, Image, MyEnum.RESOURCE_GROUP.USE_INSTANT);
				Image.enabled = true;
			}
			else
			{
				Image.enabled = false;
			}
			
			// The name's translation key is the table's StatType followed by "Name".
			StatName.SetText(Util.FormatTranslationString($"{jSealInfo["StatType"].Value}Name"));
			StatValue.SetText(Util.GetEquipmentSealStatValueString(type, value));
		}
	}

	private void PlayChangedEffect(bool bJackpot, double changedValue)
	{
		if (isPlayingChangedEffect == true)
		{
			return;
		}

		if(PrefabChangedValueText == null || PrefabSuccessMessageText == null)
		{
			return;
		}

		StartCoroutine(Cotoutine_DeactiveEquipEffect(bJackpot, changedValue));
	}

	System.Collections.IEnumerator Cotoutine_DeactiveEquipEffect(bool bJackpot, double changedValue)
	{
		CustomText successMessageText = GameObject.Instantiate(PrefabSuccessMessageText, PrefabSuccessMessageText.transform.parent);
		// The delta is read as a fraction: 0.034 becomes 3.4 after scaling and rounding to one
		// decimal, shown as +3.4%.
		successMessageText.SetText($"<color=#1EFF00FF>+{Math.Round(changedValue * 100f, 1)}%</color>  {Util.GetTs(bJackpot ? "EquipmentManageSeal_Success_Jackpot" : "EquipmentManageSeal_Success_Normal")}");
		MyExtensionMethods.SetActive(successMessageText, true);

		// Turning the object off and then on restarts its effect even if it is already active.
		EffectForImage.SetActive(false);
		EffectForImage.SetActive(true);


		if (bJackpot == false)
		{
			EffectForText_Normal.SetActive(false);
			EffectForText_Normal.SetActive(true);
		}
		else
		{
			EffectForText_Jackpot.SetActive(false);
			EffectForText_Jackpot.SetActive(true);
		}


		isPlayingChangedEffect = true;

		yield return new WaitForSeconds(1.0f);

		EffectForImage.SetActive(false);
		EffectForText_Normal.SetActive(false);
		EffectForText_Jackpot.SetActive(false);

		// The clone rises 30 units over one second and is destroyed 2.5 seconds from now.
		UITween.MoveToLocalPosition(successMessageText.gameObject, successMessageText.transform.localPosition + new UnityEngine.Vector3(0.0f, 30.0f, 0.0f), 1.0f);
		GameObject.Destroy(successMessageText.gameObject, 2.5f);

		isPlayingChangedEffect = false;
	}
}
