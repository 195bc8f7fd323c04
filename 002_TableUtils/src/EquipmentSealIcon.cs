/*
 * Icon for an equipment seal. Init stores the seal index and tooltip switch, looks the seal up in
 * the EquipmentSealInfo table and loads its image, releasing the previous one when the path
 * changes. While enabled, a click shows the seal's name and description as a tooltip if tooltips
 * are on and an index is set.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class EquipmentSealIcon : MonoBehaviour
{
	//--------------------------------------------------
	// [SerializeField] Properties
	//--------------------------------------------------
	public GameObject Selected;
	public CustomText CountText;
	public Button Button;

	//--------------------------------------------------
	// Setter / Getter
	//--------------------------------------------------
	private bool _EnableClickTooltip;

	public bool EnableClickTooltip
	{
		set
		{
			_EnableClickTooltip = value;

			if (_EnableClickTooltip == true)
			{
				Button.enabled = true;
			}
			else
			{
				Button.enabled = false;
			}
		}

		get { return _EnableClickTooltip; }
	}

	public string EquipmentSealIndex { get; private set; }
	public string AssetName { get; private set; }

	private int _count;
	public int Count
	{
		// Count can only be set inside this class, and each set updates CountText.
		private set
		{
			_count = value;
			CountText.text = _count.ToString();
		}

		get
		{
			return _count;
		}
	}

	private System.Action _onClick;

	private void Start()
	{
	}

	private void OnEnable()
	{
		// A new listener is added on every enable and ended by TakeUntilDisable, so each enabled
		// period has one listener.
		Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			if (EnableClickTooltip == true && string.IsNullOrEmpty(EquipmentSealIndex) == false)
			{
				ShowTooltip();
			}
		}).AddTo(this);
	}

	private void ShowTooltip()
	{
		if (EnableClickTooltip == true)
		{
			JSONNode jsonNode = TableUtils.Tables.EquipmentSealInfo.Get(EquipmentSealIndex);

			// An index missing from the table shows no tooltip.
			if (jsonNode == null)
			{
				return;
			}

			string name = jsonNode["Name"].Value;
			string description = jsonNode["Description"].Value;
			
			MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(name, description, gameObject, false);
		}
	}

	public void Init(string equipmentSealIndex, bool bSelected = false, bool bEnableTooltip = false)
	{
		EquipmentSealIndex = equipmentSealIndex;
		EnableClickTooltip = bEnableTooltip;

		var eqps = TableUtils.Tables.EquipmentSealInfo.Get(equipmentSealIndex);
		// When the index is not in the table, Init stops here: the index and tooltip flag are
		// already stored, but the old image, AssetName and selection marker stay unchanged.
		if (eqps == null)
		{
			return;
		}

		string equipmentSealPath = ResourceManager.GetEquipmentSealImagePath() + eqps["ImageName"].Value;

		if (true == string.IsNullOrEmpty(AssetName) == false)
		{
			if (AssetName != equipmentSealPath)
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.Unload(AssetName, false);
			}
		}

		AssetName = equipmentSealPath;

		Image image = GetComponent<Image>();
		bool savedEnabled = image.enabled;
		image.enabled = false;
		MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(AssetName, image, MyEnum.RESOURCE_GROUP.USE_INSTANT);
		image.enabled = savedEnabled;

		SetSelected(bSelected);
	}

	public void SetSelected(bool t)
	{
		Selected.SetActive(t);
	}
}
