/*
 * Carries a hero as seen by another player: the owner's nickname, hero id and index, costume,
 * rarity and growth grades. It can be built empty, from explicit values, from a HeroData snapshot
 * or from JSON. GetJSONNode writes the same keys back. Hero details are read and written only when
 * a hero index is present, so a record that holds just a nickname stays small.
 */
using SimpleJSON;
using UnityEngine;


public class HeroReferer
{
    /// <summary>
    /// Empty record with evolve grade 1 and every other number 0.
    /// </summary>
    public HeroReferer()
    {
        Nickname                    = string.Empty;
        HeroId                      = string.Empty;
        HeroIndex                   = string.Empty;
        CostumeId                   = string.Empty;
        HeroRarityType              = MyEnum.HeroRarityType.Common;
        HeroLevel                   = 0;
        HeroPromotionGrade          = 0;
        HeroEvolveGrade             = 1;
        HeroTranscendenceGrade      = 0;
    }

    /// <summary>
    /// Nickname and hero id are left empty and rarity is Common; only the display values are
    /// supplied.
    /// </summary>
    public HeroReferer(string heroIndex, string costumeId, int heroLevel, int heroPromotionGrade, int heroEvolveGrade, int heroTranscendenceGrade)
    {
        Nickname               = string.Empty;
        HeroId                 = string.Empty;
        HeroIndex              = heroIndex;
        CostumeId              = costumeId;
        HeroRarityType         = MyEnum.HeroRarityType.Common;
        HeroLevel              = heroLevel;
        HeroPromotionGrade     = heroPromotionGrade;
        HeroEvolveGrade        = heroEvolveGrade;
        HeroTranscendenceGrade = heroTranscendenceGrade;
    }
    /// <summary>
    /// Copies the current values out of heroData, so later changes to that hero are not reflected
    /// here.
    /// </summary>
    public HeroReferer(string nickname, HeroData heroData)
    {
        Nickname               = nickname;
        HeroId                 = heroData.HeroId;
        HeroIndex              = heroData.HeroIndex;
        CostumeId              = heroData.CostumeId.Value;
        HeroRarityType         = heroData.HeroRarityType;
        HeroLevel              = heroData.Level.Value;
        HeroPromotionGrade     = heroData.PromotionGrade.Value;
        HeroEvolveGrade        = heroData.EvolveGrade.Value;
        HeroTranscendenceGrade = heroData.TranscendenceGrade.Value;
    }
    /// <summary>
    /// Only keys present in jData are read. Properties whose keys are absent keep their type
    /// defaults, unlike with the parameterless constructor.
    /// </summary>
    public HeroReferer(JSONNode jData)
    {
        if (jData.ContainsKey("Nickname"))
            Nickname = jData["Nickname"].Value;
        if(jData.ContainsKey("HeroId"))
            HeroId = jData["HeroId"].Value;

		if(jData.ContainsKey("HeroIndex"))
		{
			HeroIndex = jData["HeroIndex"].Value;
			// A rarity lookup that throws falls back to Common.
			try { HeroRarityType = ConstVar.GetHeroRarityType(jData["Rarity"].Value); }
			catch (System.Exception) { HeroRarityType = MyEnum.HeroRarityType.Common; }
            CostumeId = jData["CostumeId"].Value;
            HeroLevel = jData["HeroLevel"].AsInt;
            HeroPromotionGrade = jData["HeroPromotionGrade"].AsInt;
            HeroEvolveGrade = jData["HeroEvolveGrade"].AsInt;
            HeroTranscendenceGrade = jData["HeroTranscendenceGrade"].AsInt;
		}
    }


    public string               Nickname               { get; set; }
    public string               HeroId                 { get; set; }
    public string               HeroIndex              { get; set; }
    public string               CostumeId              { get; set; }
    public MyEnum.HeroRarityType HeroRarityType         { get; set; }
    public int                  HeroLevel              { get; set; }
    public int                  HeroPromotionGrade     { get; set; }
    public int                  HeroEvolveGrade        { get; set; }
    public int                  HeroTranscendenceGrade { get; set; }

    /// <summary>
    /// Mirrors the JSON constructor. Empty strings are omitted, so an empty nickname read back
    /// becomes null. Numbers are written as strings, which AsInt parses again on read.
    /// </summary>
    public JSONNode GetJSONNode()
    {
        JSONNode json = new JSONClass();

        if (string.IsNullOrEmpty(Nickname) == false)
            json["Nickname"] = Nickname;
        if (string.IsNullOrEmpty(HeroId) == false)
            json["HeroId"] = HeroId;

        // Without a hero index, the costume, rarity and grades are not written at all.
        if (string.IsNullOrEmpty(HeroIndex) == false)
        {
            json["HeroIndex"] = HeroIndex;
            json["CostumeId"] = CostumeId;
            json["Rarity"] = ConstVar.GetHeroRarityTypeAsString(HeroRarityType);
            json["HeroLevel"] = HeroLevel.ToString();
            json["HeroPromotionGrade"] = HeroPromotionGrade.ToString();
            json["HeroEvolveGrade"] = HeroEvolveGrade.ToString();
            json["HeroTranscendenceGrade"] = HeroTranscendenceGrade.ToString();
        }


		return json;
    }
}
