/*
 * Fills a guild war score tooltip for one owner team. Init counts that team's spots per spot type,
 * skipping isolated spots, then walks the spot-type table to load each type's icon into two image
 * slots. It shows each type's count and its per-minute victory points, scaled during the second
 * half.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public class TooltipGuildWarScore : TooltipParent
{
    public Image[] IconImages;
    public CustomText[] ScoreTexts;
    public Image[] IconImagesForDesc;
    public CustomText[] ScoreTextsForDesc;
    public CustomText DescText;

    void OnEnable()
    {
    }
    
    public void Init(MyEnum.GuildWarTeamType guildWarTeamTypeForOwner)
    {
        // Counts are indexed by spot-type enum value, so the list is pre-filled with zeros up to
        // GuildWarSpotTypeCount before any increment.
        var scores = new List<int>(ConstVar.GuildWarSpotTypeCount);
        for (var i = 0; i < ConstVar.GuildWarSpotTypeCount; i++)
        {
            scores.Add(0);
        }

        var spotDatas = GuildWarManager.Instance.SpotDatas_ByGuildWarTeamType[guildWarTeamTypeForOwner];
        foreach (var spotData in spotDatas)
        {
            var spotNumber = spotData["SpotNumber"].Value;
            // Isolated spots add nothing to any count.
            if (GuildWarManager.Instance.IsIsolatedSpot(guildWarTeamTypeForOwner, spotNumber))
                continue;
            
            var type = TableUtils.Tables.GuildWarSpotInfo.Get(spotNumber)["Type"].Value;
            ++scores[(int) ConstVar.GuildWarSpotTypes_ByString[type]];
        }


        // Style is looked up by the viewer's own team first, then the owner, so one owner can get
        // different colours for different viewers.
        var teamTypeForStyle = ConstVar.GuildWarTeamTypesForStyle[GuildWarManager.Instance.MyGuildWarTeamType][guildWarTeamTypeForOwner];
        var teamColor = ConstVar.GuildWarTeamColor[(int)teamTypeForStyle];
        // Outside SecondHalf the multiplier is 1. In SecondHalf, a type worth 10 points per minute
        // with a configured multiplier of 1.5 shows 15.
        var victoryPointMultiplier = GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType == MyEnum.GuildWarStateType.SecondHalf 
            ? TableUtils.Tables.GuildWarConfigInfo.GetFloat("LastHalfGameVictoryPointMultiplier") : 1;

        var spotTypeTable = TableUtils.Tables.GuildWarSpotTypeInfo.GetTable();
        foreach (string key in spotTypeTable.Keys)
        {
            var spotType = ConstVar.GuildWarSpotTypes_ByString[key];
            if (spotType == MyEnum.GuildWarSpotType.None)
                continue;
            
            var data = spotTypeTable[key];
            var imagePath = ResourceManager.GetGuildWarImagePath(data["IconImage"].Value);
            // The UI arrays are one slot behind the score list: enum value 1 reads scores[1] but
            // fills slot 0.
            var iconImageIdx = (int)spotType - 1;
            var iconImage = IconImages[iconImageIdx];
            var iconImageForDesc = IconImagesForDesc[iconImageIdx];
            var scoreText = ScoreTexts[iconImageIdx];
            var scoreTextForDesc = ScoreTextsForDesc[iconImageIdx];
            MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imagePath, iconImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(imagePath, iconImageForDesc, MyEnum.RESOURCE_GROUP.USE_INSTANT);
            
            scoreText.text = scores[(int) spotType].ToString();
            scoreTextForDesc.SetText(
                "{GuildWar_SpotVictoryPointPerMinuteTooltip}", 
                data["Name"].Value,
                data["VictoryPointPerMinute"].AsInt * victoryPointMultiplier);
            // Only the main icon takes the team colour.
            iconImage.color = teamColor;
        }

        DescText.SetText("{GuildWar_VictoryPointDesc}", TableUtils.Tables.GuildWarConfigInfo.GetStr("MaxGuildWarVictoryPoint"));
    }
}
