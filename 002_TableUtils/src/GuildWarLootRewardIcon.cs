/*
 * Shows one guild war loot box tile, either still closed or opened with its reward and the
 * opener's nickname. The box image name comes from the RandomBoxInfo table entry for
 * LootRewardRandomBoxIndex, and the opened look adds "_opened" to that name. _IsLuckyBox chooses
 * between the lucky and normal containers, and only the chosen one is shown.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class GuildWarLootRewardIcon : TileListItemBase {
	
	public GameObject ClosedRareEffect;

	public AtlasRawImageAttacher ClosedBoxAtlasImageAttacher;

	[System.Serializable]
	public struct BoxContainer {
		public AtlasRawImageAttacher BoxAtlasImageAttacher;
		public CustomText Nickname;
		public PropertyIcon PropertyIcon;
	};
	public BoxContainer OpenedNormal;
	public BoxContainer OpenedLucky;

	private JSONNode _jData;

    public override void Clear() {
        base.Clear();
    }

	public void Init(JSONNode jData, JSONNode jGuildWarGradeInfo) {
		_jData = jData;

		// 開封前ボックス
		string boxImageName = JSONManager.GetSJObject("RandomBoxInfo")[_jData["LootRewardRandomBoxIndex"].Value]["ImageName"].Value;
		// Only the exact string "Enabled" counts as unopened; any other value, including a missing
		// field, shows the box as opened.
		if (_jData["LootReward"].Value == "Enabled") {
			ClosedRareEffect.SetActive(_jData["_IsLuckyBox"].AsBool);
			ClosedBoxAtlasImageAttacher.SetActive(true);
			ClosedBoxAtlasImageAttacher.Set(TextureAtlasManager.KIND.RANDOMBOX, boxImageName);

			OpenedNormal.BoxAtlasImageAttacher.SetActive(false);
			OpenedLucky.BoxAtlasImageAttacher.SetActive(false);
		} else {
			ClosedRareEffect.SetActive(false);
			ClosedBoxAtlasImageAttacher.SetActive(false);

			// 獲得アイテムアイコン
			JSONNode jReward = null;
			// Only the first reward is shown; if LootRewards is empty, the PropertyIcon is not
			// initialised and keeps whatever it showed before.
			if (_jData["LootRewards"].AsArray.Count > 0) {
				jReward = _jData["LootRewards"][0];
			}

			// Lucky boxes use the OpenedLucky container and the normal one is hidden, and the
			// other way round for normal boxes.
			if (_jData["_IsLuckyBox"].AsBool) {
				if (jReward != null) {
					OpenedLucky.PropertyIcon.InitByRewardJSON(jReward, MyEnum.RareEffectType.Default);
				}
				OpenedLucky.Nickname.text = _jData["Nickname"].Value;
				OpenedNormal.BoxAtlasImageAttacher.SetActive(false);
				OpenedLucky.BoxAtlasImageAttacher.Set(TextureAtlasManager.KIND.RANDOMBOX, $"{boxImageName}_opened");
				OpenedLucky.BoxAtlasImageAttacher.SetActive(true);
			} else {
				if (jReward != null) {
					OpenedNormal.PropertyIcon.InitByRewardJSON(jReward, MyEnum.RareEffectType.Default);
				}
				OpenedNormal.Nickname.text = _jData["Nickname"].Value;
				OpenedNormal.BoxAtlasImageAttacher.Set(TextureAtlasManager.KIND.RANDOMBOX, $"{boxImageName}_opened");
				OpenedNormal.BoxAtlasImageAttacher.SetActive(true);
				OpenedLucky.BoxAtlasImageAttacher.SetActive(false);
			}
		}
	}
}
