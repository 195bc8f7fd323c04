/*
 * Fills one row of the reward table from a guild-war grade row: grade icon and name, a trophy
 * value, three reward-rate icons, and the normal and lucky random-box rewards with their names.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using SimpleJSON;

public class GuildWarRewardInfoListItem : TileListItemBase
{
    public PrefabAttacher           GradeIconAttacher;
    public CustomText               GradeName;
    public CustomText               TrophyToPromote;

    public GuildWarRewardInfoIcon MagicGem;
    public GuildWarRewardInfoIcon GuildPoint;
    public GuildWarRewardInfoIcon GuildToken;

    public PrefabAttacher           NormalAttacher;
    public PrefabAttacher           LuckyAttacher;

    public CustomText NormalLootRewardName;
    public CustomText LuckyLootRewardName;

    public override void Clear()
    {
        
    }

    public void Init(JSONNode jGuildWarGradeInfo)
    {
        // A null row leaves the item unchanged, and the grade icon is only set when the row has an
        // ImageName.
        if(jGuildWarGradeInfo == null)
            return;
        
        if(jGuildWarGradeInfo.ContainsKey("ImageName"))
            GradeIconAttacher.Get<GradeIcon>().Init( jGuildWarGradeInfo, false, onBaseLoadComplete: null );

        GradeName.text = jGuildWarGradeInfo["Name"].Value;
        // Shows the row's GuildWarTrophyToDemote value formatted by Util.toGN.
        TrophyToPromote.text = Util.toGN(jGuildWarGradeInfo["GuildWarTrophyToDemote"].AsInt);
        // Rates are stored as fractions, so 0.15 becomes "15%".
        MagicGem.Init("MagicGem", string.Empty, (jGuildWarGradeInfo["VictoryPointRewardMagicGemRate"].AsDouble * 100).ToString() + "%");
        GuildPoint.Init("GuildPoint", string.Empty, (jGuildWarGradeInfo["VictoryPointRewardGuildPointRate"].AsDouble * 100).ToString() + "%");
        GuildToken.Init("GuildToken", string.Empty, (jGuildWarGradeInfo["VictoryPointRewardGuildTokenRate"].AsDouble * 100).ToString() + "%");

        NormalAttacher.Get<PropertyIcon>().Init("RandomBox", jGuildWarGradeInfo["NormalLootRewardRandomBoxIndex"].Value, 1, MyEnum.RareEffectType.Default);
        LuckyAttacher.Get<PropertyIcon>().Init("RandomBox", jGuildWarGradeInfo["LuckyLootRewardRandomBoxIndex"].Value, 1, MyEnum.RareEffectType.Default);
        // Box names come from the RandomBoxInfo table, keyed by the same box index given to the
        // icon above.
        NormalLootRewardName.text = JSONManager.GetSJObject("RandomBoxInfo")[jGuildWarGradeInfo["NormalLootRewardRandomBoxIndex"].Value]["Name"];
        LuckyLootRewardName.text = JSONManager.GetSJObject("RandomBoxInfo")[jGuildWarGradeInfo["LuckyLootRewardRandomBoxIndex"].Value]["Name"];
    }
    
}
