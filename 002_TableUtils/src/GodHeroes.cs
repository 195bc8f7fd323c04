/*
 * Team panel for one side of the battle, showing nicknames, an online mark and god-hero slots.
 * Handlers hooked in Awake hide the panel during appearance directions and background-color
 * effects and show it again afterwards. Stage setup hides every slot and fills the nickname text
 * for this panel's side.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GodHeroes : MonoBehaviour
{
	public GodHero[]		_godHeroes;
	public Text				Nickname;
	public CustomText		OnlineText;
	/// <summary>
	/// Picks which team this panel shows: the left panel shows whichever team BattleSceneManager
	/// places on the left.
	/// </summary>
	public bool				_isLeftSide;

	void Awake()
	{
		// Hooked in Awake rather than OnEnable, so these stay subscribed while the panel is hidden
		// and can turn it back on.
		BattleProgressManager.AppearanceDirectionStart_Handler			+= OnAppearanceDirectionStart;
		BattleProgressManager.AppearanceDirectionEnd_Handler			+= OnAppearanceDirectionEnd;

		SkillActionManager.BeginBackgroundColor_Handler					+= OnBeginBackgroundColor;
		SkillActionManager.EndBackgroundColor_Handler					+= OnEndBackgroundColor;
		BattleSceneManager.CompleteSetStage_Handler						+= OnCompleteSetStageHandler;	
	}

	void	OnDestroy()
	{
		BattleProgressManager.AppearanceDirectionStart_Handler			-= OnAppearanceDirectionStart;
		BattleProgressManager.AppearanceDirectionEnd_Handler			-= OnAppearanceDirectionEnd;

		SkillActionManager.BeginBackgroundColor_Handler					-= OnBeginBackgroundColor;
		SkillActionManager.EndBackgroundColor_Handler					-= OnEndBackgroundColor;
		BattleSceneManager.CompleteSetStage_Handler						-= OnCompleteSetStageHandler;	
	}

	void OnEnable()
	{
		// In a test scene the panel turns itself off; because the end handlers call
		// SetActive(true), this check hides it again each time they fire.
		if(MonoBehaviourSingleton<TestSceneManager>.IsCreated())
		{
            gameObject.SetActive(false);
            return;
		}
	}

	void	OnDisable()
	{

	}

	void	OnAppearanceDirectionStart()
	{
		gameObject.SetActive(false);
	}

	void	OnAppearanceDirectionEnd()
	{
		gameObject.SetActive(true);
	}

	private void	OnBeginBackgroundColor(List<Hero> hiddenHeroes)
	{
		gameObject.SetActive(false);
	}

	private void	OnEndBackgroundColor()
	{
		gameObject.SetActive(true);
	}

	public void OnCompleteSetStageHandler(SimpleJSON.JSONNode stageData)
    {
        // Every slot starts hidden on each stage setup, and nothing here turns any slot back on.
        for(int i=0; i<_godHeroes.Length; ++i)
		    _godHeroes[i].gameObject.SetActive(false);

		// 왼쪽인경우.
		bool isMyLeftSide = MonoBehaviourSingleton<BattleSceneManager>.Instance.IsMyTeam_LeftSide;
		string myTeam = MonoBehaviourSingleton<BattleSceneManager>.Instance.MyTeam;

		if(_isLeftSide)
		{
            if(isMyLeftSide)
                Nickname.text = string.Join(",", MonoBehaviourSingleton<BattleSceneManager>.Instance.MyTeamNicknames.ToArray());
            else
                Nickname.text = string.Join(",", MonoBehaviourSingleton<BattleSceneManager>.Instance.EnemyTeamNicknames.ToArray());

            SetOnline(false);
        }
		else
        {
            if (isMyLeftSide)
                Nickname.text = string.Join(",", MonoBehaviourSingleton<BattleSceneManager>.Instance.EnemyTeamNicknames.ToArray());
            else
                Nickname.text = string.Join(",", MonoBehaviourSingleton<BattleSceneManager>.Instance.MyTeamNicknames.ToArray());

            // The right panel shows the online mark unless every enemy is AI; the left panel never
            // shows it.
            SetOnline(!MonoBehaviourSingleton<BattleSceneManager>.Instance.AllEnemyIsAi);
        }

		Nickname.gameObject.SetActive(true);
	}

	private void SetOnline(bool isOnline)
	{
		// OnlineText is optional, so a panel without one skips the mark.
		if(null == OnlineText)
			return;

        OnlineText.SetActive(isOnline);
    }
}
