/*
 * Confirmation popup for levelling up a master skill. It takes the skill index from the popup data
 * and shows the current and next-level icons and levels from the MasterSkillInfo table, on top of
 * the cost handling in CostConfirmPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using TableUtils;

public class MasterSkillLevelUpConfirmPopup : CostConfirmPopup
{
	public	CustomText	LevelText;
	public	CustomText	NextLevelText;
	public	GameObject	SkillIconContainer;
	public	GameObject	NextSkillIconContainer;

	//Sets data
	//Get in derived class
	protected override void ApplyData()
	{
		base.ApplyData ();

		//Init UI
		var masterSkillIndex = _popupData.GetStr();
		var nowMasterSkillInfo = Tables.MasterSkillInfo.Get(masterSkillIndex);
		// The next level's row supplies its own Index, which is used to load the next icon, and
		// its Level, which is used for the next-level text.
		var nextMasterSkillInfo = Tables.MasterSkillInfo.GetNextLevelMasterSkillInfo(masterSkillIndex);
		MonoBehaviourSingleton<DynamicItem>.Instance.GetMasterSkillIcon(masterSkillIndex, SkillIconContainer);
		MonoBehaviourSingleton<DynamicItem>.Instance.GetMasterSkillIcon(nextMasterSkillInfo["Index"].Value, NextSkillIconContainer);
		LevelText.SetText("{Lv.}", nowMasterSkillInfo["Level"].AsInt);
		NextLevelText.SetText("{Lv.}", nextMasterSkillInfo["Level"].AsInt);
	}
}
