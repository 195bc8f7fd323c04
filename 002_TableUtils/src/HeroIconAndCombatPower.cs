/*
 * Sets up the attached HeroIcon with click tooltips on and touch events off, then shows the hero's
 * combat power as text.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class HeroIconAndCombatPower : MonoBehaviour
{
	public PrefabAttacher HeroIconAttacher;

	public CustomText CombatPowerText;

	public void Init(HeroData heroData)
	{
		HeroIcon heroIcon = HeroIconAttacher.Get<HeroIcon>();
		heroIcon.EnableClickTooltip = true;
		heroIcon.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILEP, setTouchEvent: false, isFullyRate: false);
		CombatPowerText.SetText(heroData.CombatPower.Value.ToString());
	}
}
