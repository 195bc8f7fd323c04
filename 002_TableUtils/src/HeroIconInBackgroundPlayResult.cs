/*
 * Shows a hero's experience after play on a result screen. It sets up the attached icon and fills
 * the exp bar. It then shows a max-level badge, a level-up badge or the gained-exp percentage
 * text.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HeroIconInBackgroundPlayResult : MonoBehaviour
{
	public PrefabAttacher HeroIconAttacher;

	public Image ExpBarImage;

	public CustomText ExpPercentText;

	public CustomText ExpText;

	public GameObject MaxLevel;

	public GameObject LevelUp;

	public void Init(HeroData heroData, int prevLevel, int rewardHeroExp)
	{
		int value = heroData.Level.Value;
		int maxHeroLevel = heroData.GetMaxHeroLevel();
		Color color = new Color(0.50980395f, 0.8980392f, 0.1882353f);
		HeroIconAttacher.Get<HeroIcon>().Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, setTouchEvent: true, true);
		float expRequired = heroData.GetExpRequired(0);
		if (heroData.IsMaxLevel())
		{
			ExpBarImage.fillAmount = 1f;
			MaxLevel.SetActive(value: true);
			LevelUp.SetActive(value: false);
		}
		else
		{
			ExpBarImage.fillAmount = Util.SafeDivision(heroData.Exp.Value, expRequired);
			MaxLevel.SetActive(value: false);
			LevelUp.SetActive(value > prevLevel);
		}
		// The reward is shown as a share of expRequired, so 50 exp against 200 gives "+25.0%". A
		// reward of zero or less leaves the text empty.
		ExpText.SetText((rewardHeroExp <= 0) ? string.Empty : $"+{((expRequired > 0f) ? ((float)(rewardHeroExp * 100) / expRequired) : 0f):F1}%");
		ExpPercentText.SetText($"{ExpBarImage.fillAmount * 100f:F1}%");
		ExpText.color = color;
		ExpBarImage.SetActive(true);
		// The gain text appears only when neither badge is active.
		ExpText.SetActive(!MaxLevel.activeSelf && !LevelUp.activeSelf);
	}
}
