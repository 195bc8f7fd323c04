/*
 * Shows a max-level-up material's icon and, when EnableClickTooltip is set, opens its tooltip on
 * click. Init stores the index and reads the image name from the MaxLevelUpMaterialInfo table. It
 * loads the atlas image only when that name has changed. An empty index hides the icon.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MaxLevelUpMaterialIcon : MonoBehaviour
{
	public AtlasRawImage Icon;

	public Button Button;

	public bool EnableClickTooltip;

	private string _maxLevelUpMaterialIndex;

	private string _assetName;

	public string MaxLevelUpMaterialIndex
	{
		get
		{
			return _maxLevelUpMaterialIndex;
		}
		set
		{
			_maxLevelUpMaterialIndex = value;
		}
	}

	public string AssetName
	{
		get
		{
			return _assetName;
		}
		set
		{
			_assetName = value;
		}
	}

	private void OnEnable()
	{
		// The subscription ends on disable, so each OnEnable leaves one click handler instead of
		// stacking them.
		Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(delegate
		{
			if (EnableClickTooltip)
			{
				MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipMaxLevelUpMaterial(MaxLevelUpMaterialIndex, base.gameObject);
			}
		})
			.AddTo(this);
	}

	public void Init(string maxLevelUpMaterialIndex)
	{
		MaxLevelUpMaterialIndex = maxLevelUpMaterialIndex;
		if (!string.IsNullOrEmpty(maxLevelUpMaterialIndex))
		{
			string value = JSONManager.GetSJObject("MaxLevelUpMaterialInfo")[maxLevelUpMaterialIndex]["ImageName"].Value;
			if (AssetName != value)
			{
				AssetName = value;
				Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.ETC, "maxlevelupmaterial_" + AssetName, Icon);
			}
			Icon.gameObject.SetActive(true);
		}
		else
		{
			Icon.gameObject.SetActive(false);
		}
	}
}
