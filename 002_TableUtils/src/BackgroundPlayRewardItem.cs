/*
 * Shows a reward's property icon from its JSON and shows the bonus image only when IsBonus exists
 * and is true.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class BackgroundPlayRewardItem : MonoBehaviour {

	public PrefabAttacher PropertyIconAttacher;
	public Image BonusImage;

	public void Init(SimpleJSON.JSONNode jReward)
	{
		PropertyIconAttacher.Get<PropertyIcon>().InitByRewardJSON(jReward);
		BonusImage.SetActive(jReward.ContainsKey(Constants.Key.IsBonus) && jReward[Constants.Key.IsBonus].AsBool);
	}
}
