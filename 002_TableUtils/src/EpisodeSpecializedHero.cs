/*
 * Shows one hero icon per hero index in the given JSON array, clearing the row first. Clicking an
 * icon shows that hero's name as a tooltip, looked up in the hero table at click time.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class EpisodeSpecializedHero : MonoBehaviour
{
	public CustomLayoutManager EpisodeSpecializedHeroIconCustomLayout;

	//--------------------------------------------------
	// Setter / Getter
	//--------------------------------------------------
	public void SetData(JSONArray jCostMultiplyingHeroIndices)
	{
		EpisodeSpecializedHeroIconCustomLayout.ReleaseAll();
		foreach (JSONNode j in jCostMultiplyingHeroIndices)
		{
			var heroIndex = j.Value;
			var item = EpisodeSpecializedHeroIconCustomLayout.Get<HeroIconCustomListItem>(true);

			item.HeroIcon.Init(heroIndex, string.Empty, string.Empty, 0, 0, 0, 0, false, null, null, null, null, MyEnum.HEROICON_TYPE.ONLY_I, false, true);
			// The icon's own click tooltip is turned off so that only the name tooltip below
			// shows.
			item.HeroIcon.EnableClickTooltip = false;
			// Each subscription lasts until this component is disabled.
			item.HeroIcon.Button.OnClickAsObservable().TakeUntilDisable(this).Subscribe(_ =>
			{
				var heroJsonObject = TableUtils.Tables.HeroInfo.Get(heroIndex);
				MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipText(heroJsonObject["Name"].Value, string.Empty, item.gameObject, false);
			});
		}
	}
}
