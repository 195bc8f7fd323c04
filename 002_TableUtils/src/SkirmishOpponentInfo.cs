/*
 * Fills an opponent card on the skirmish panel with icon, rank, nickname and a combat power total.
 * Init takes the opponent JSON plus the player's own rank and combat power, and uses the player's
 * value for the combat power comparison.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

public class SkirmishOpponentInfo : MonoBehaviour
{
    public MasterIcon MasterIcon_;
    public CustomText Rank;
    public CustomText Nick;
    public CombatPowerContainer CombatPowerContainer_;

    void OnEnable()
    {
    }

    public void Init(JSONNode jData, int myRank, int myCombatPower)
    {
        var opponentRank = jData["Rank"].AsInt;
        // SkirmishPanel is queried only when both ranks are positive, so an unranked side (rank 0)
        // skips the call and the value stays 0.
        int skirmishToken = 0;
        if (opponentRank > 0 && myRank > 0)
        {
            skirmishToken = MonoBehaviourSingleton<SkirmishPanel>.Instance.GetRenewalRecordSkirmishToken(
                myRank, opponentRank);
        }

        // Without an icon string, the icon comes from the costume of the first defence hero, so
        // DefenceHeroes must then hold at least one entry.
        if (String.IsNullOrEmpty(jData["Icon"].Value))
        {
            MasterIcon_.InitAsMercenary(jData["Nickname"].Value, jData["Level"].AsInt,
                HeroData.GetProperCostumeIndex(jData["DefenceHeroes"][0]["Index"].Value, string.Empty));
        }
        else
        {
            MasterIcon_.InitAsMercenary(jData["Nickname"].Value, jData["Level"].AsInt, jData["Icon"]);
        }

        Rank.SetTextParams(jData["Rank"].AsInt);

        if (jData["Rank"].AsInt < myRank)
        {
            Rank.color = Util.HtmlStringRGBToColor("#FFFFFFFF");      // "순위 뛰어넘기기를 수행하쇼!"
        }
        else
        {
            Rank.color = Util.HtmlStringRGBToColor("#FFFFFFFF");
        }

        Nick.text = jData["Nickname"];

        int combatPower = 0;
        // The total is summed over every defence hero; an empty list gives 0.
        for (int i = 0; i < jData["DefenceHeroes"].Count; i++)
        {
            var heroData = new HeroData(jData["DefenceHeroes"][i]);
            combatPower += heroData.GetCombatPower();
        }

        CombatPowerContainer_.Init(MyEnum.GAME_MODE.Skirmish, combatPower, myCombatPower, true);
    }
}
