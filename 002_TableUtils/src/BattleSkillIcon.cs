/*
 * Moves a buff's skill icon along a timeline bar in step with battle play time. Init builds a list
 * of action times from the buff's begin time, end time and interval, loads the icon image, and
 * subscribes to play time. On each update it finds the interval holding the current time,
 * positions the icon with an eased ratio mirrored for the opposing team, and reorders it among its
 * siblings. Static events enlarge the icon while its skill runs and destroy the object when its
 * hero dies or its buff is removed.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattleSkillIcon : MonoBehaviour
{
    float _barWidth;
    Transform _selectCenter;
    CompositeDisposable _disposable = new CompositeDisposable();
    public AtlasRawImage Icon;
    Hero _hero;
    Hero.BuffAuraData _buffAuraData;
    /// <summary>
    /// Last interval this icon was placed in; neighbouring icons read EndBetweenTime to decide
    /// sibling order.
    /// </summary>
    double BeginBetweenTime;
    double EndBetweenTime;

    void Awake() 
    {
        // Death is hooked in Awake and unhooked in OnDestroy, so it still fires while the object
        // is disabled, unlike the handlers added in OnEnable.
        SkillActionManager.CustomCmd_Die_Handler += new SkillActionManager.CustomCmd_Die_Delegate(this.OnMicroCmdsDeathHandler);
    }

    void OnDestroy() 
    {
        SkillActionManager.CustomCmd_Die_Handler -= new SkillActionManager.CustomCmd_Die_Delegate(this.OnMicroCmdsDeathHandler);
    }
    void OnEnable()
    {
        BattleProgressManager.MicroCmds_BeginSkill_Handler += new BattleProgressManager.JSONNode_Delegate(this.OnMicroCmdsBeginSkill);
        BattleProgressManager.MicroCmds_EndSkill_Handler += new BattleProgressManager.JSONNode_Delegate(this.OnMicroCmdsEndSkill);
        Hero.BuffRemovedHandler += new Hero.BuffDelegate(this.OnRemoveBuff);
    }

    void OnDisable()
    {
        BattleProgressManager.MicroCmds_BeginSkill_Handler -= new BattleProgressManager.JSONNode_Delegate(this.OnMicroCmdsBeginSkill);
        BattleProgressManager.MicroCmds_EndSkill_Handler -= new BattleProgressManager.JSONNode_Delegate(this.OnMicroCmdsEndSkill);
        Hero.BuffRemovedHandler -= new Hero.BuffDelegate(this.OnRemoveBuff);
    }
    public void Init(Hero hero, Hero.BuffAuraData bad, float barWidth, Transform selectCenter)
    {
        _buffAuraData = bad;
        _hero = hero;
        _barWidth = barWidth;
        _selectCenter = selectCenter;

        List<double> actionTimes = new List<double>();

        int i = 0;

        double actionInterval = bad._buffParams["ActionInterval"].AsDouble;
        double actionTime = bad._buffBeginTime;

        // The 1000 cap bounds the list when the interval is zero or negative. Example: begin 0,
        // end 10, interval 3 gives 0, 3, 6, 9; times after 9 fall in no pair, so the icon stops
        // moving.
        while(actionTime <= bad._buffEndTime && i < 1000)
        {
            actionTimes.Add(actionTime);
            i++;
            actionTime += actionInterval;
        }

        string buffIndex = bad._buffParams["BuffIndex"].Value;
        string buffDirectionIndex = Util.GetBuffDirectionIndex_ByBuffAndCostume(buffIndex, hero.CostumeIndex);
        SimpleJSON.JSONNode buffDirectionData = JSONManager.GetSJObject("BuffDirectionInfo", true)[buffDirectionIndex];
        SimpleJSON.JSONNode skillImageData = buffDirectionData["BuffDetailIcon"];
        Singleton<TextureAtlasManager>.Instance.GetSkillImage(skillImageData, Icon, true);

        // Disposing the old subscription keeps a repeated Init from leaving the previous play-time
        // handler moving the icon.
        _disposable.Dispose();
        _disposable = new CompositeDisposable();
        BattleSceneManager battleSceneManager = MonoBehaviourSingleton<BattleSceneManager>.Instance;

        battleSceneManager.PlayTime
            .Subscribe( playTime =>
            {
                if(actionTimes.Count > 0)
                {
                    // Consecutive times form intervals; with one entry there is no pair and the
                    // icon never moves. A time equal to a boundary matches the earlier pair
                    // because of the break.
                    for(int a = 0; a < actionTimes.Count - 1; a++)
                    {
                        double beginBetweenTime =  actionTimes[a];
                        double endBetweenTime = actionTimes[a + 1];

                        if(playTime >= beginBetweenTime  && playTime <= endBetweenTime)
                        {
                            BeginBetweenTime = beginBetweenTime;
                            EndBetweenTime = endBetweenTime;

                            SetSkillIconPos(playTime, BeginBetweenTime, EndBetweenTime);
                            break;
                        }                
                    }
                }
            }).AddTo(_disposable).AddTo(this);
    }

    void SetSkillIconPos(double playTime, double beginBetweenTime, double endBetweenTime)
    {
        // Example: play time 4.5 in [3, 6] gives 0.5, cubed to 0.125, so the icon starts slowly
        // and speeds up near the interval's end.
        float ratio = Mathf.Clamp01((float)((playTime - beginBetweenTime) / (endBetweenTime - beginBetweenTime)));
        ratio = Mathf.Pow(ratio, 3.0f);

        // Own-team icons travel from 0 to the bar width; other icons travel from the bar width
        // back to 0.
        if(Util.IsMyTeam(_hero.Alliance))
        {
            transform.localPosition = new Vector3(ratio * _barWidth, 0.0f, 0.0f);
        }
        else
        {
            transform.localPosition = new Vector3((1.0f - ratio) * _barWidth, 0.0f, 0.0f);
        }

        // Steps back past earlier siblings whose interval ends no later than this one, keeping
        // siblings sorted by descending end time so the soonest-ending icon is drawn last.
        int myIndex = transform.GetSiblingIndex();
        while(myIndex > 0)
        {
            BattleSkillIcon previousBattleSkillIcon = transform.parent.GetChild(myIndex - 1).GetComponent<BattleSkillIcon>();

            if (previousBattleSkillIcon.EndBetweenTime > endBetweenTime)
            {
                break;
            }

            myIndex--;
        }

        transform.SetSiblingIndex(myIndex);
    }

    void OnMicroCmdsDeathHandler(Hero hero)
    {
        if(_hero != hero)
            return;

        Destroy(gameObject);
    }

    void OnMicroCmdsBeginSkill(SimpleJSON.JSONNode microCmd)
    {
        string skillIndex = microCmd["SkillIndex"].Value;
        if(_buffAuraData._buffParams["ActionParams"]["SkillIndex"].Value == skillIndex)
        {
            // Only the position and scale change here; the next play-time update that finds an
            // interval sets localPosition again.
            GetComponent<RectTransform>().position = _selectCenter.position;
            Icon.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }
    }

    void OnMicroCmdsEndSkill(SimpleJSON.JSONNode microCmd)
    {
        string skillIndex = microCmd["SkillIndex"].Value;
        if(_buffAuraData._buffParams["ActionParams"]["SkillIndex"].Value == skillIndex)
        {
            Icon.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }

    void OnRemoveBuff(Hero hero, Hero.BuffAuraData bad)
    {
        // Buffs are matched by id, so any removal event for this buff id destroys the icon
        // regardless of which hero is passed.
        if(bad._buffId == _buffAuraData._buffId)
        {
            Destroy(gameObject);
        }
    }
}
