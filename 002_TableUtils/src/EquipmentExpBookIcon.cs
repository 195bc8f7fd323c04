/*
 * Icon for an equipment exp book. Init looks up the book's icon path in the EquipmentExpBookInfo
 * table, swaps the sprite and sets the selection marker. Count writes straight into its text, and
 * OnClick shows the book's name and description as a tooltip only while EnableClickTooltip is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentExpBookIcon : MonoBehaviour
{
	//--------------------------------------------------
	// [SerializeField] Properties
	//--------------------------------------------------
	public GameObject Selected;
	public Text CountText;
	public Button Button;

	private bool _EnableClickTooltip;
	//--------------------------------------------------
	// Setter / Getter
	//--------------------------------------------------
	public bool EnableClickTooltip
	{
		// Setting this also enables or disables the Button component, so clicks are only handled
		// while tooltips are on.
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

	private string _expBookIndex;
	public string ExpBookIndex
	{
		set { _expBookIndex = value; }

		get { return _expBookIndex; }
	}

	private string _assetName;
	public string AssetName
	{
		set { _assetName = value; }

		get { return _assetName; }
	}

	private int _count;
	public int Count
	{
		set
		{
			_count = value;
			CountText.text = _count.ToString();
		}

		get
		{
			return _count;
		}
	}

	private void Start()
	{
	}

	public void Init(string expBookIndex, bool bSelected = false)
	{
		ExpBookIndex = expBookIndex;

		string expBookPath = ResourceManager.GetExpBookImagePath() + JSONManager.GetSJObject("EquipmentExpBookInfo", true)[expBookIndex]["IconImagePath"].Value;

		// Unloads the previously loaded sprite only when one was set and the new path differs;
		// loading the same path again keeps it.
		if (true == string.IsNullOrEmpty(AssetName) == false)
		{
			if (AssetName != expBookPath)
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.Unload(AssetName, false);
			}
		}

		AssetName = expBookPath;

		Image image = GetComponent<Image>();
		// The image is switched off during the load and then put back to whatever enabled state it
		// had before.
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

	public void OnClick()
	{
		if (EnableClickTooltip == true)
		{
			string expBookName = JSONManager.GetSJObject("EquipmentExpBookInfo", true)[ExpBookIndex]["Name"].Value;
			string expBookDescription = JSONManager.GetSJObject("EquipmentExpBookInfo", true)[ExpBookIndex]["Description"].Value;

			MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(expBookName, expBookDescription, gameObject, false);
		}
	}
}
