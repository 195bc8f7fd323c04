/*
 * Runs a singleton popup for a hero's transcendence. DisplayCoroutine plays the sounds, fills in
 * the name, role icon and grade text, and asks PanelLayerManager to show the panel. It then yields
 * every frame until the object is inactive, so a caller can wait on it. The confirm button asks
 * PanelLayerManager to hide the current panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Networking;
using UniRx;

public class HeroTranscendenceSuccessPanel : MonoBehaviourSingleton<HeroTranscendenceSuccessPanel> {
	protected override void Awake() {
		base.Awake();
		// Starts inactive, so OnEnable runs only when the panel is later shown.
		gameObject.SetActive(false);
	}

	public HeroRenderTexturePanel HeroRenderTexturePanel_;
	public Text _heroName;
	public AtlasRawImage _roleStatIcon;
	public CustomText HeroTranscendenceGradeText;
	string _heroIndex = string.Empty;

	void OnEnable() {
		// Uses whatever hero index DisplayCoroutine stored before activation, so that field must
		// be set before the panel is shown.
		HeroRenderTexturePanel_.Show(_heroIndex);
	}

	void OnDisable() {
		StopAllCoroutines();
		// Clearing the index means a later activation without DisplayCoroutine passes an empty
		// index to the render panel.
		_heroIndex = string.Empty;
	}

	public IEnumerator DisplayCoroutine(string heroIndex, int level, int maxLevel) {
		_heroIndex = heroIndex;
		MonoBehaviourSingleton<SoundManager>.Instance.Play2D(
			SoundManager.GetUIAudioPath("UI_SummonHero"));
		MonoBehaviourSingleton<LobbyManager>.Instance.Play2DHeroReadySound(heroIndex);
		_heroName.text = (string)JSONManager.GetSJObject("HeroInfo")[heroIndex]["Name"];
		var imageName = JSONManager.GetSJObject("HeroInfo")[heroIndex]["RoleType"].Value;
		Singleton<TextureAtlasManager>.Instance.GetImage(TextureAtlasManager.KIND.ETC, imageName,
			_roleStatIcon);
		HeroTranscendenceGradeText.SetText("{Lv./}", level, maxLevel);
		MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(
			MyEnum.PanelType.TranscendenceSuccess);
		while(gameObject.activeSelf) {
			yield return null;
		}
	}

	public void OnClickConfirmButton() {
		MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(false);
	}
}
