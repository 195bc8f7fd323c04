/*
 * Fills a talent panel with a hero's talent name and description, looked up in HeroEvolveInfo by
 * hero index and evolve grade. The click handler reads the fields Init stores only at click time,
 * so Init may run before or after enabling, and a tooltip appears only if Init turned it on.
 */
using BestHTTP;
using SimpleJSON;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TalentInfo : MonoBehaviour
{
    public Text TalentName;
    public Text TalentDesc;
    public GameObject Condition;
    public ExtendButton Talent;

    private string _heroIndex;
    private int _evolveGrade;

    bool _bUseToolTip;

	void OnEnable()
    {
        // TakeUntilDisable ends the subscription on disable, so re-enabling does not stack click
        // handlers.
        Talent.OnClickAsObservable().TakeUntilDisable(this)
            .Subscribe(_ => {
                if (_bUseToolTip)
                {
                    MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipTalent(_heroIndex, _evolveGrade, EventSystem.current.currentSelectedGameObject, false);
                }
            });
	}

    public void Init(string heroIndex, int evolveGrade, bool bUseToolTip = false)
    {
        _heroIndex = heroIndex;
        _evolveGrade = evolveGrade;
        _bUseToolTip = bUseToolTip;

        // Grades 1 and below show the Condition object; higher grades hide it.
        if (_evolveGrade <= 1)
        {
            Condition.SetActive(true);
        }
        else
        {
            Condition.SetActive(false);
        }

        string sEvolveInfoKey = string.Empty;

        if (evolveGrade == 1)           // 진화하지 않은 2성클래스 영웅의 경우
            sEvolveInfoKey = heroIndex + "_2";
        else
            sEvolveInfoKey = heroIndex + "_" + evolveGrade.ToString();

        // With no entry for this grade, e.g. no "H_5" for hero "H", the key falls back to the
        // hero's maximum EvolveGrade from HeroInfo.
        if (JSONManager.GetSJObject("HeroEvolveInfo", "MyJSONs").ContainsKey(sEvolveInfoKey) == false)
        {
            int maxEvolveGrade = JSONManager.GetSJObject("HeroInfo", "MyJSONs")[heroIndex]["EvolveGrade"].AsInt;
            sEvolveInfoKey = heroIndex + "_" + maxEvolveGrade.ToString();
        }

        JSONNode evolveInfo = JSONManager.GetSJObject("HeroEvolveInfo", "MyJSONs")[sEvolveInfoKey];

        TalentName.text = evolveInfo["TalentName"].Value;
        TalentDesc.text = Util.DecodeDescription(evolveInfo, "TalentDescription", 1);
    }
}
