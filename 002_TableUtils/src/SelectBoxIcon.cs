/*
 * Shows the atlas image for a select-box entry and, while enabled, opens that entry's tooltip when
 * the button is clicked. Init stores the index, reads ImageName for it from the SelectBoxInfo
 * table, and requests a new atlas image only when that name differs from the last one loaded.
 * OnEnable subscribes to clicks again on each enable, and the subscription ends on disable.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using System;
using System.Security.Cryptography;

using SimpleJSON;


using UniRx;
using UniRx.Triggers;

public class SelectBoxIcon : MonoBehaviour
{
	public bool							EnableClickTooltip
	{
		get { return _EnableClickTooltip; }
		// Toggling the flag also enables or disables the Button component.
		set
		{
			_EnableClickTooltip = value;
			if(_EnableClickTooltip)
			{
				Button.enabled = true;
			}
			else
			{
				Button.enabled = false;
			}
		}
	}
	public string						SelectBoxIndex
	{
		get;
		set;
	}
	public string						AssetName
	{
		get;
		set;
	}

	public AtlasRawImage 				Icon;
	public UnityEngine.UI.Button 		Button;

	private bool						_EnableClickTooltip;

	void OnEnable()
	{
		Button
			.OnClickAsObservable()
			.TakeUntilDisable(this)
			.Subscribe(_ =>
			{
				if(EnableClickTooltip)
				{
					MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipSelectBox(SelectBoxIndex, this.gameObject, false);
				}
			})
			.AddTo(this);
	}

	public void Init(string selectboxIndex)
	{
		SelectBoxIndex = selectboxIndex;

		if(string.IsNullOrEmpty(selectboxIndex) == false)
		{
			string assetName = JSONManager.GetSJObject("SelectBoxInfo", true)[selectboxIndex]["ImageName"].Value;
			if(AssetName != assetName)
			{
				AssetName = assetName;
				Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.RANDOMBOX, AssetName, Icon, true);
			}

			Icon.gameObject.SetActive(true);
		}
		else
		{
			// A null or empty index hides the icon but keeps AssetName, so a later Init with the
			// earlier index skips reloading the image.
			Icon.gameObject.SetActive(false);
		}
	}
}
