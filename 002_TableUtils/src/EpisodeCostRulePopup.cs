/*
 * Shows the episode cost for each hero rarity, plus a message with the episode's fit-hero cost
 * rate and the list of fitting heroes. ApplyData stores the episode index and difficulty from
 * _data, and OnEnable runs UpdateUI only once _isApplyDataComplete is set.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class EpisodeCostRulePopup : PopupBase
{
    [System.Serializable]
    public struct EpisodeCostRule
    {
        public CustomText RarityText;
        public CustomText CostText;
        public Image CostImage;
    }
    public EpisodeCostRule[] EpisodeCostRules;

    public CustomText MessageText;

    /// <summary>가중치 영웅</summary>
    public EpisodeSpecializedHero EpisodeSpecializedHero;

    #region Properties

    private string _episodeIndex;

    private MyEnum.EpisodeDifficultyType _episodeDifficultyType;

    #endregion

    #region BaseClass

    protected override void ApplyData()
    {
        base.ApplyData();

        // _data must hold the episode index at 0 and the difficulty type at 1.
        _episodeIndex = (string)_data[0];
        _episodeDifficultyType = (MyEnum.EpisodeDifficultyType)_data[1];
    }

    void OnEnable()
    {
        if (_isApplyDataComplete == false)
            return;

        UpdateUI();
    }

    #endregion

    #region Main

    void UpdateUI()
    {
        // count is the last rarity index, and row i takes the rarity at count - i, so rows run in
        // reverse order: with 4 rarities row 0 shows rarity 3 and row 3 shows rarity 0.
        // EpisodeCostRules needs at least as many rows as there are rarities.
        int count = ConstVar.HeroRarityTypes.Length - 1;
        for (int i = 0; i < ConstVar.HeroRarityTypes.Length; i++)
        {
            EpisodeCostRule episodeCostRule = EpisodeCostRules[i];

            MyEnum.HeroRarityType heroRarityType = ConstVar.HeroRarityTypes[count - i];
            string rarityAsString = ConstVar.HeroRarityTypesAsString[count - i];
            string cost = TableUtils.Tables.HeroConfigInfo.GetEpisodeCostAsStringByHeroRarity(heroRarityType);

            episodeCostRule.RarityText.text = ConstVar.HeroRarityNameKeys_ByHeroRarityType[heroRarityType];
            episodeCostRule.CostText.text = cost;

            MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(ConstVar.EpisodeCostRarityImagePath_ByHeroRarityType[heroRarityType], episodeCostRule.CostImage, MyEnum.RESOURCE_GROUP.USE_INSTANT);
        }

        JSONNode episodeInfo = TableUtils.Tables.EpisodeDifficultyInfo.GetBy(_episodeIndex, _episodeDifficultyType);
        // FitHeroCostRate is a fraction turned into a whole percent, e.g. 0.25 gives 25, and 0.125
        // gives 12.5, which Mathf.Round takes to the even 12.
        int compensationRate = (int)Mathf.Round(episodeInfo["FitHeroCostRate"].AsFloat * 100);
        MessageText.SetText("{Episode_EpisodeCostRarityDesc}", compensationRate);

        EpisodeSpecializedHero.SetData(episodeInfo["FitHeroIndices"].AsArray);
    }

    #endregion
}
