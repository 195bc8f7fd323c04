/*
 * One god-hero slot: Init stores the hero, loads its portrait from the skill atlas and binds the
 * HP bar to that hero.
 */
using UnityEngine;
using UnityEngine.UI;

public class GodHero : MonoBehaviour {
	private Hero _hero = null; 

	public AtlasRawImage	_icon;

	public UI_HPBar			UiBar;
	
	void	OnEnable()
	{

	}
	
	public void Init(Hero godHero)
	{
		_hero = godHero;

		// 아이콘 설정.
		Singleton<TextureAtlasManager>.Instance.GetImage( TextureAtlasManager.KIND.SKILL, _hero.GetDirectionJSONData("PortraitName").Value, _icon, true );

		UiBar.Hero	= _hero;
	}
	
	public void OnClick()
	{

	}
}
