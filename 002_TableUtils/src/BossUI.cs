/*
 * Keeps one boss health bar for each boss on the enemy team and rebuilds the bars whenever a stage
 * finishes setting up. Stage, position, death and UI-visibility events arrive through static
 * handlers hooked in Start and unhooked in OnDestroy. Position and death events only detach or
 * reattach a bar's Hero, while stage setup destroys every bar and creates new ones.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class BossUI : MonoBehaviour
{
    public Transform Container;

    public GameObject BossUIPrefab;

    /// <summary>
    /// Keyed by HeroId and filled only by OnCompleteSetStageHandler, so Add throws if two bosses
    /// share an id.
    /// </summary>
    private Dictionary<string, BossUIBar> _bossUIBars = new Dictionary<string, BossUIBar>();

    private void Start()
    {
        Hero.PositionChangedHandler += new Hero.PositionChangedDelegate(OnHeroPositionChangedHandler);
        SkillActionManager.CustomCmd_Die_Handler += new SkillActionManager.CustomCmd_Die_Delegate(OnMicroCmdsDeathHandler);

        BattleSceneManager.CompleteSetStage_Handler += new BattleSceneManager.SetStage_Delegate(OnCompleteSetStageHandler);
        BattleSceneManager.UIShow_Handler += new BattleSceneManager.UIShow_Delegate(OnUIShow);
    }

    public void OnDestroy()
    {
        // Removing a newly built delegate still unhooks the one added in Start, because delegates
        // with the same target and method compare equal.
        Hero.PositionChangedHandler -= new Hero.PositionChangedDelegate(OnHeroPositionChangedHandler);
        SkillActionManager.CustomCmd_Die_Handler -= new SkillActionManager.CustomCmd_Die_Delegate(OnMicroCmdsDeathHandler);

        BattleSceneManager.CompleteSetStage_Handler -= new BattleSceneManager.SetStage_Delegate(OnCompleteSetStageHandler);
        BattleSceneManager.UIShow_Handler -= new BattleSceneManager.UIShow_Delegate(OnUIShow);
    }

    private void OnUIShow(bool bShow)
    {
        this.gameObject.SetActive(bShow);
    }

    private void OnHeroPositionChangedHandler(Hero hero, string pos)
    {
        if (!hero.IsBoss) return;
        if (!_bossUIBars.ContainsKey(hero.HeroId)) return;

        // An empty or null position means the boss has left the field, so the bar stays but shows
        // no hero.
        if (string.IsNullOrEmpty(pos))
        {
            _bossUIBars[hero.HeroId].Hero = null;
            return;
        }

        _bossUIBars[hero.HeroId].Hero = hero;
    }

    private void OnMicroCmdsDeathHandler(Hero hero)
    {
        if (!hero.IsBoss) return;
        // There is no key check here, so the boss must already have a bar from the last stage
        // setup.
        _bossUIBars[hero.HeroId].Hero = null;
    }

    public void OnCompleteSetStageHandler(JSONNode stageData)
    {
        foreach (var ui in _bossUIBars)
        {
            BossUIBar bar = ui.Value;
            // Destroy only takes effect at the end of the frame, so the dictionary is cleared
            // separately to drop the references at once.
            Destroy(bar.gameObject);
        }
        _bossUIBars.Clear();

        List<Hero> enemyHeroes = MonoBehaviourSingleton<BattleSceneManager>.Instance.GetEnemyTeamHeroes();
        for (int i = 0; i < enemyHeroes.Count; ++i)
        {
            if (enemyHeroes[i].IsBoss)
            {
                GameObject uiObject = Instantiate(BossUIPrefab);
                uiObject.transform.SetParent(Container);
                BossUIBar bossUIBar = uiObject.GetComponent<BossUIBar>();
                _bossUIBars.Add(enemyHeroes[i].HeroId, bossUIBar);

                bossUIBar.Hero = enemyHeroes[i];
            }
        }
    }
}
