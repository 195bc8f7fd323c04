/*
 * Drives one tile of a guild war spell scroll list. Init reads the scroll's row from the
 * GuildWarSpellScrollInfo table and fills the god icon, count, name, description and rarity badge,
 * while Selected and AlphaCover toggle overlay images. Clicks on the tile's ExtendButton are
 * forwarded to the callback stored by Init, passing the item itself so the caller can read
 * HeroIndex and GuildWarSpellScrollIndex.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.UI;
using UniRx;
public class GuildWarSpellScrollListItem : TileListItemBase
{
	public PrefabAttacher GodIconPrefabAttacher;
	public UnityEngine.UI.CustomText Count;
	public UnityEngine.UI.CustomText Name;
	public UnityEngine.UI.CustomText Desc;
	public AtlasRawImage AlphaCoverImage;
	public AtlasRawImage SelectedImage;

	public PrefabAttacher RarityDescPrefabAttacher;

	private Action<GuildWarSpellScrollListItem> _onClick;
	private bool _selected;
	private bool _alphaCover;
	#region For Game Logic
	public string HeroIndex
	{
		get;
		private set;
	}

	public string GuildWarSpellScrollIndex
	{
		get;
		private set;
	}

	public bool Selected
	{
		get
		{
			return _selected;
		}
		set
		{
			if (value == true)
			{
				SelectedImage.gameObject.SetActive(true);
			}
			else
			{
				SelectedImage.gameObject.SetActive(false);
			}

			_selected = value;
		}
	}

	public bool AlphaCover
	{
		get
		{
			return _alphaCover;
		}
		set
		{
			// Only a change toggles the cover image, whereas Selected sets its image on every
			// assignment.
			if (_alphaCover != value)
			{
				_alphaCover = value;
				if (_alphaCover == true)
				{
					AlphaCoverImage.gameObject.SetActive(true);
				}
				else
				{
					AlphaCoverImage.gameObject.SetActive(false);
				}
			}
		}
	}
	#endregion

	#region Inherited Unity Event Functions
	void Awake()
	{
		Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, "alphacover", AlphaCoverImage);
		Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.PORTRAIT, "selected", SelectedImage);
	}

	void OnEnable()
	{
		// The handler reads _onClick at click time, so it uses whatever callback the latest Init
		// stored, and a null callback makes the click do nothing.
		gameObject.GetComponent<ExtendButton>().OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
		{
			if (_onClick != null)
				_onClick(this);
		}).AddTo(this);
	}
	#endregion

	public void InitByIndex(string spellScrollIndex, Action<GuildWarSpellScrollListItem> onClick)
	{
		JSONNode jSpellScrollInfo = TableUtils.Tables.GuildWarSpellScrollInfo.Get(spellScrollIndex);
		// The table row itself is passed as the scroll node, so Init looks it up again by its
		// Index and takes Count from that row.
		Init(jSpellScrollInfo, onClick);
	}

	public void Init(JSONNode jSpellScroll, Action<GuildWarSpellScrollListItem> onClick)
	{
		JSONNode jSpellScrollInfo = TableUtils.Tables.GuildWarSpellScrollInfo.Get(jSpellScroll["Index"].Value);
		GuildWarSpellScrollIndex = jSpellScrollInfo["Index"].Value;
		HeroIndex = jSpellScrollInfo["GodHeroIndex"].Value;
		_onClick = onClick;

		GodIcon godIcon = GodIconPrefabAttacher.Get<GodIcon>();
		UnityEngine.UI.ExtendButton extendButton = godIcon.GetComponent<UnityEngine.UI.ExtendButton>();
		// The god icon's own button is turned off, so the icon does not handle clicks itself.
		if (extendButton)
			extendButton.enabled = false;

		godIcon.Init(HeroIndex, string.Empty, false);
		// A count is shown only above 1: 3 shows "3", while 1 or 0 leaves the text blank.
		Count.text = jSpellScroll["Count"].AsInt > 1 ? jSpellScroll["Count"].Value : string.Empty;
		Name.SetText("{0}", jSpellScrollInfo["Name"].Value);
		Desc.SetText(jSpellScrollInfo["Description"].Value);

		RarityDescPrefabAttacher.Get<GuildWarSpellScrollRarityDesc>().InitByRarity(jSpellScrollInfo["Rarity"].Value);
	}
}
