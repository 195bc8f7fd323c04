/*
 * Result popup after raising a hero's max level. ApplyData unpacks five data values in a fixed
 * order and passes them to Init. Init shows the hero's current icon and prints the before and
 * after transcendence steps and level values.
 */
using UnityEngine;
using UnityEngine.UI;
using TableUtils;

public class MaxLevelUpSuccessPopup : PopupBase
{
	float _initSkillContainerHeight;
	float _initHeight;

	public HeroIcon HeroIconBefore;
	public HeroIcon HeroIconAfter;
	public CustomText PreviousUsedTranscendence;
	public CustomText NextUsedTranscendence;
	public Text PreviousBattlePower;
	public Text NextBattlePower;


	protected override void Awake()
	{
		base.Awake ();

		_initHeight = gameObject.GetComponent<RectTransform>().GetHeight();
	}


	//Get in derived class
	protected override void ApplyData()
	{
		// Data order: hero id, transcendence used before, transcendence used after, max level
		// before, max level after. The casts throw if any element has a different type.
		Init((string)_data[0], (int)_data[1], (int)_data[2], (int)_data[3], (int)_data[4]);
	}


	void Init(string heroId, int usedTranscendenceBefore, int usedTranscendenceAfter
			  , int maxLevelBefore, float maxLevelAfter)
	{
		HeroData heroData = MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(heroId);
		// Only the after-icon is shown, built from the hero's current data in MyAccountInfo.
		HeroIconBefore.SetActive(false);
		HeroIconAfter.SetActive(true);
		HeroIconAfter.Init(heroData, MyEnum.HEROICON_TYPE.ONLY_ILEP);
		PreviousUsedTranscendence.SetText("{StepOfUsedTranscendenceGrade}", usedTranscendenceBefore, 5);
		NextUsedTranscendence.SetText("{StepOfUsedTranscendenceGrade}", usedTranscendenceAfter, 5);
		PreviousBattlePower.text = maxLevelBefore.ToString();
		NextBattlePower.text = maxLevelAfter.ToString();
	}
}
