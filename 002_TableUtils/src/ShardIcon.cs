/*
 * Shows a shard's icon, loading the image named for the shard in the "ShardInfo" JSON table, and
 * can open a shard tooltip when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ShardIcon : MonoBehaviour {
	public AtlasRawImage Icon;
	public Button        Button;

	private bool _EnableClickTooltip = false;

	public bool EnableClickTooltip {
		get { return _EnableClickTooltip; }
		// Also switches the Button component on or off.
		set {
			_EnableClickTooltip = value;

			if (_EnableClickTooltip) {
				Button.enabled = true;
			}
			else {
				Button.enabled = false;
			}
		}
	}

	public string ShardIndex {
		set;
		get;
	}

	public string AssetName {
		set;
		get;
	}

	void OnEnable() {
		// The subscription ends on disable and is made again on each enable, so only one click
		// handler is live.
		Button.OnClickAsObservable().TakeUntilDisable(this)
		.Subscribe(_ => {
			if (EnableClickTooltip) {
				MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipShard(ShardIndex, this.gameObject, false);
			}
		})
		.AddTo(this);
	}

	public void Init(string shardIndex) {
		ShardIndex = shardIndex;
		if (ShardIndex != null && ShardIndex != string.Empty) {
			string assetName = JSONManager.GetSJObject("ShardInfo", true)[shardIndex]["ImageName"].Value;
			// Skips reloading when the image name matches the last one loaded.
			if (AssetName != assetName) {
				AssetName = assetName;
				Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.ETC, AssetName, Icon, true);
			}
			Icon.gameObject.SetActive(true);
		}
		else {
			// A null or empty index hides the icon and keeps the old AssetName.
			Icon.gameObject.SetActive(false);
		}
	}
}
