/*
 * Shows the result of a guild war spot battle: a description plus the attack contribution points
 * before and after the battle. ApplyData expects _data[0] to be the result JSON and _data[1] to be
 * the GuildWarSpot that was fought over. The description is retreat when the spot was not taken
 * and plain occupied for non-neutral spots. For an occupied neutral spot that has defence teams,
 * it names the first defender and shows a boss marker or that defender's master icon.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuildWarBattleResultPopup : PopupBase
{
    #region Serialize Fields

    public CustomText DescText;
    public CustomText OldAttackContributePointText;
    public CustomText CurrentAttackContributePointText;

    public GameObject NeutralSpotInfoContainer;
    public PrefabAttacher NeutralMasterIconAttacher;
    public CustomText NeutralNicknameText;
    public GameObject BossContainer;
    #endregion

    #region Popup
    protected override void ApplyData()
    {
        base.ApplyData();

        // Data
        JSONNode jData = (JSONNode)_data[0];
        GuildWarSpot guildWarSpot = (GuildWarSpot)_data[1];

        JSONNode guildWarMemberData = GuildWarManager.Instance.GetGuildWarMemberDataOfMyGuild(MonoBehaviourSingleton<MyAccountInfo>.Instance.Nickname.Value);
        int defenceContributePoint = guildWarMemberData["DefenceContributePoint"].AsInt;
        // The player's own DefenceContributePoint is added to both values. Example: old 100,
        // current 150 and defence 30 display as 130 and 180.
        int oldAttackContributePoint = jData["OldAttackContributePoint"].AsInt + defenceContributePoint;
        int currentAttackContributePoint = jData["CurrentAttackContributePoint"].AsInt + defenceContributePoint;

        bool occupied = jData["Occupied"].AsBool;

        string descText = string.Empty;
        if (occupied)
        {
            if (guildWarSpot.GuildWarSpotType == MyEnum.GuildWarSpotType.Neutral)
            {
                // The spot's defence teams are looked up by its spot number as a string, and only
                // the first entry is shown.
                List<JSONNode> defenceTeams = GuildWarManager.Instance.DefenceTeams_BySpotNUmber[guildWarSpot.SpotNumberAsString];


                if (defenceTeams.Count == 0)
                {
                    NeutralSpotInfoContainer.SetActive(false);
                    descText = "{GuildWar_SpotBattleResultDesc_Occupied}";
                }
                else
                {
                    JSONNode defenceTeam = defenceTeams[0];
                    string nickname = defenceTeam["Nickname"].Value;

                    // A "Boss" defender shows the boss container in place of a master icon. Either
                    // way, the nickname text is filled below.
                    if (defenceTeam["DefenderType"].Value == "Boss")
                    {
                        BossContainer.SetActive(true);
                        NeutralMasterIconAttacher.SetActive(false);
                    }
                    else
                    {
                        BossContainer.SetActive(false);
                        NeutralMasterIconAttacher.SetActive(true);
                        NeutralMasterIconAttacher.Get<MasterIcon>().Init(nickname, defenceTeam["Level"].AsInt, defenceTeam["Icon"].Value, MyAuthInfo.Provider, false);
                    }

                    NeutralNicknameText.text = nickname;
                    NeutralSpotInfoContainer.SetActive(true);
                    // The nickname goes through translateText before being formatted into the
                    // neutral-spot description.
                    descText = Util.FormatTranslationString("GuildWar_SpotBattleResultDesc_OccupiedNeutralSpot", CustomText.translateText(nickname));
                }
            }
            else
            {
                NeutralSpotInfoContainer.SetActive(false);
                descText = "{GuildWar_SpotBattleResultDesc_Occupied}";
            }
        }
        else
        {
            NeutralSpotInfoContainer.SetActive(false);
            descText = "{GuildWar_SpotBattleResultDesc_Retreat}";
        }

        DescText.text = descText;
        OldAttackContributePointText.text = oldAttackContributePoint.ToString();
        CurrentAttackContributePointText.text = currentAttackContributePoint.ToString();
    }
    #endregion
}
