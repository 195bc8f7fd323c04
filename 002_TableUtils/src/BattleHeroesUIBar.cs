/*
 * Keeps one HP bar object per battle hero and keeps their order on screen in step with alliance
 * and position. Hero position changes bind heroes to bars. A bar whose Hero is null is reused
 * before a new one is made from the mine, ally or enemy prefab. A death removes that hero's bar,
 * the start of a wave destroys every bar, and stage setup rebuilds them from the map positions.
 * Each change ends in SortUIBar, which detaches and then reattaches the bars so their sibling
 * order follows the sorted list. Every frame, HP text of bars below half fill pulses toward red.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleHeroesUIBar : MonoBehaviourSingleton<BattleHeroesUIBar>
{
    public GameObject _heroUIBarPrefabMine;
    public GameObject _heroUIBarPrefabAlly;
    public GameObject _heroUIBarPrefabEnemy;
    private List<HeroUIBar> _heroUIBarList = new List<HeroUIBar>();

    public BattleHeroesUIBar()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // These static subscriptions are removed in OnDestroy so a destroyed instance is not
        // called.
        Hero.PositionChangedHandler += OnHeroPositionChangedHandler;
        BattleSceneManager.GoToNextWaveStart_Handler += OnGoToNextWaveStart;
        BattleSceneManager.StartSetStage_Handler += OnStartSetStage;
        SkillActionManager.CustomCmd_Die_Handler += OnMicroCmdsDeathHandler;
    }

    protected override void OnDestroy()
    {
        Hero.PositionChangedHandler -= OnHeroPositionChangedHandler;
        BattleSceneManager.GoToNextWaveStart_Handler -= OnGoToNextWaveStart;
        BattleSceneManager.StartSetStage_Handler -= OnStartSetStage;
        SkillActionManager.CustomCmd_Die_Handler -= OnMicroCmdsDeathHandler;
        base.OnDestroy();
    }

    // BattleHeroesUIBar 이펙트 표시
    private void Update()
    {
        DateTime date = DateTime.Now;
        this._heroUIBarList.ForEach(delegate (HeroUIBar heroUIBar)
        {
            if (heroUIBar._hpBar._hp.fillAmount < 0.5f)
            {
                // The tint runs on a two-second cycle: even seconds fade from white to red, odd
                // seconds fade back. At 500 ms, g is about 0.6.
                if (date.Second % 2 == 0)
                {
                    float g = Mathf.Lerp(1, 50 / 255f, (float)date.Millisecond / 1000);
                    heroUIBar._hpBar._hpText.color = new Color(1, g, g);
                }
                else
                {
                    float g = Mathf.Lerp(50 / 255f, 1, (float)date.Millisecond / 1000);
                    heroUIBar._hpBar._hpText.color = new Color(1, g, g);
                }
            }
            else
            {
                heroUIBar._hpBar._hpText.color = Color.white;
            }
        });
    }

    public void OnHeroPositionChangedHandler(Hero hero, string pos)
    {
        // Bosses, gods and dead heroes never gain or lose a bar through this handler.
        if (hero.IsBoss == true || hero.IsGod == true || hero.Death == true)
            return;

        // An empty pos means the hero is leaving its spot. Its bar is unbound and kept for reuse,
        // not destroyed, and the early return skips sorting.
        if (string.IsNullOrEmpty(pos))
        {
            if (!string.IsNullOrEmpty(hero.CurrentPos))
            {
                foreach (HeroUIBar currItem in _heroUIBarList)
                {
                    if (currItem.Hero == hero)
                    {
                        currItem.Hero = null;
                        return;
                    }
                }
            }
        }
        else
        {
            // A hero that already has a bar needs nothing more.
            foreach (HeroUIBar currItem in _heroUIBarList)
            {
                if (hero == currItem.Hero)
                {
                    return;
                }
            }
            // The first unbound bar is reused whatever prefab it was made from.
            foreach (HeroUIBar currItem in _heroUIBarList)
            {
                if (null == currItem.Hero)
                {
                    currItem.Hero = hero;
                    return;
                }
            }
            // God 제외
            if (hero.GetRoleType() == "God")
                return;

            HeroUIBar newUIBar;
            if (hero.Alliance == MyEnum.ALLIANCE_TYPE.ME)
                newUIBar = Instantiate(_heroUIBarPrefabMine).GetComponent<HeroUIBar>();
            else if (hero.Alliance == MyEnum.ALLIANCE_TYPE.ALLY)
                newUIBar = Instantiate(_heroUIBarPrefabAlly).GetComponent<HeroUIBar>();
            else
                newUIBar = Instantiate(_heroUIBarPrefabEnemy).GetComponent<HeroUIBar>();

            // With worldPositionStays true, the bar keeps its world placement under this
            // transform.
            newUIBar.transform.SetParent(transform, true);
            newUIBar.Hero = hero;
            _heroUIBarList.Add(newUIBar);
        }
        this.SortUIBar();
    }

    public void SortUIBar()
    {
        // Detaching every bar and then reattaching in list order makes each one the last sibling
        // in turn, so hierarchy order equals the sorted order.
        for (int i = 0; i < _heroUIBarList.Count; i++)
        {
            _heroUIBarList[i].transform.SetParent(null, true);
        }

        _heroUIBarList.Sort(delegate (HeroUIBar lhs, HeroUIBar rhs)
        {
            // hero null
            if (null == lhs.Hero && null != rhs.Hero) return -1;
            if (null != lhs.Hero && null == rhs.Hero) return 1;
            if (null == lhs.Hero && null == rhs.Hero) return 0;

            if (lhs.Hero.Alliance < rhs.Hero.Alliance) return 1;
            if (lhs.Hero.Alliance > rhs.Hero.Alliance) return -1;

            // lhs전열 rhs후열
            return lhs.Hero.CurrentPos[1] - rhs.Hero.CurrentPos[1];
        }
        );

        for (int i = 0; i < _heroUIBarList.Count; i++)
        {
            _heroUIBarList[i].transform.SetParent(transform, true);
        }
    }

    private void OnMicroCmdsDeathHandler(Hero hero)
    {
        // Only the first bar bound to the dead hero is destroyed and removed.
        for (int i = _heroUIBarList.Count - 1; i >= 0; i--)
        {
            if (hero == _heroUIBarList[i].Hero)
            {
                Destroy(_heroUIBarList[i].gameObject);
                _heroUIBarList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Every bar is destroyed at wave start, and none is rebuilt here.
    /// </summary>
    private void OnGoToNextWaveStart()
    {
        foreach (HeroUIBar currItem in this._heroUIBarList)
        {
            DestroyObject(currItem.gameObject);
        }
        this._heroUIBarList.Clear();
    }

    private void OnStartSetStage(SimpleJSON.JSONNode stageData)
    {
        Init();
    }

    /// <summary>
    /// Rebuilds from scratch, one bar for each non-boss hero found at the map positions. Unlike the
    /// position handler, it does not check IsGod or Death.
    /// </summary>
    public void Init()
    {
        foreach (HeroUIBar currItem in this._heroUIBarList)
        {
            DestroyObject(currItem.gameObject);
        }
        this._heroUIBarList.Clear();

        for (int i = 0; i < MonoBehaviourSingleton<BattleMap>.Instance.Positions.Length; ++i)
        {
            Hero hero = MonoBehaviourSingleton<BattleSceneManager>.Instance.GetFieldHero(MonoBehaviourSingleton<BattleMap>.Instance.Positions[i], true);

            if (null != hero && !hero.IsBoss)
            {
                HeroUIBar newUIBar;
                if (hero.Alliance == MyEnum.ALLIANCE_TYPE.ME)
                    newUIBar = Instantiate(_heroUIBarPrefabMine).GetComponent<HeroUIBar>();
                else if (hero.Alliance == MyEnum.ALLIANCE_TYPE.ALLY)
                    newUIBar = Instantiate(_heroUIBarPrefabAlly).GetComponent<HeroUIBar>();
                else
                    newUIBar = Instantiate(_heroUIBarPrefabEnemy).GetComponent<HeroUIBar>();

                newUIBar.transform.SetParent(transform, true);
                newUIBar.Hero = hero;
                _heroUIBarList.Add(newUIBar);
            }
        }
        this.SortUIBar();
    }
}
