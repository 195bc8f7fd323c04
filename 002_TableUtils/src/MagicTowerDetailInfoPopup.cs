/*
 * Shows the enemy heroes and the god effect for one magic tower entry. ApplyData takes a JSON
 * node, the god hero index and a list of hero indices from _data, then rebuilds the icons and
 * texts. Every enemy hero uses the grades, level and skill level read from that node.
 */
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MagicTowerDetailInfoPopup : PopupBase
{
	public GameObject HeroIconContainer;
	public Transform GodIconContainer;
	public CustomText MagicEffectTitle;
	public CustomText MagicEffectDescription;

	private JSONNode _magicTowerInfo;
	private string _enemyGodHeroIndex;
	private List<string> _enemyHeroIndices;

	protected override void ApplyData()
	{
		// The casts require _data to hold a JSONNode, a string and a List<string>, in that order;
		// otherwise they throw.
		_magicTowerInfo = (JSONNode)_data[0];
		_enemyGodHeroIndex = (string)_data[1];
		_enemyHeroIndices = (List<string>)_data[2];

		UpdateUI();
	}

	private void UpdateUI()
	{
		// Old icons are cleared first so repeated calls do not stack them.
		HeroIconContainer.transform.DestroyAllChildren();
		GodIconContainer.DestroyAllChildren();

		int evolveGrade = _magicTowerInfo["EnemyEvolveGrade"].AsInt;
		int promotionGrade = _magicTowerInfo["EnemyPromotionGrade"].AsInt;
		int level = _magicTowerInfo["EnemyHeroLevel"].AsInt;
		int skillLevel = _magicTowerInfo["EnemySkillLevel"].AsInt;

		_enemyHeroIndices.ForEach((string heroIndex) =>
		{
			// Builds one skill level per active skill, all equal; for example, 3 active skills at
			// skill level 5 gives [5, 5, 5].
			int[] heroSkillLevels = Enumerable.Repeat(skillLevel, (int)TableUtils.Tables.HeroInfo.GetActiveSkillCount(heroIndex)).ToArray();
			JSONNode[] equipmentInfos = MagicTowerPanel.GetEquipmentInfos(_magicTowerInfo);
			HeroData heroData = new HeroData(heroIndex, evolveGrade, 0, promotionGrade, level, heroSkillLevels, equipmentInfos);
			MonoBehaviourSingleton<DynamicItem>.Instance.GetHeroIcon(heroData, HeroIconContainer, true);
		});

		MonoBehaviourSingleton<DynamicItem>.Instance.GetGodIcon(_enemyGodHeroIndex, string.Empty, GodIconContainer, true);
		// The title and description come from the god's HeroInfo row.
		MagicEffectTitle.SetText(TableUtils.Tables.HeroInfo.Get(_enemyGodHeroIndex)["Name"].Value);
		MagicEffectDescription.SetText(TableUtils.Tables.HeroInfo.Get(_enemyGodHeroIndex)["Description"].Value);
	}
}
