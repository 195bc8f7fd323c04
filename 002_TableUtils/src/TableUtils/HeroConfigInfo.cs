/*
 * Reads hero settings from a config source. At construction it copies each rarity's maximum
 * transcendence grade rewards into lists, and it loads the episode cost per rarity when that is
 * first used. Costs are looked up by the rarity's string name. They can be turned into cached
 * strings, so repeated displays of the same cost reuse one string instance.
 */
using System.Collections.Generic;
using SimpleJSON;


namespace TableUtils
{
    public class HeroConfigInfo : ConfigInfoBase
    {
        /// <summary>
        /// Stays null until EpisodeCostByHeroRarity is first read.
        /// </summary>
        private SimpleJSON.JSONNode _jEpisodeCostByHeroRarity = null;

        private
            Dictionary<MyEnum.HeroRarityType, List<JSONNode>>
            _MaxHeroTranscendenceGradeRewardsByRarity =
                new Dictionary<MyEnum.HeroRarityType, List<JSONNode>>();

        private Dictionary<int, string> _EpisodeCostToString = new Dictionary<int, string>();

        public HeroConfigInfo() : base("HeroConfigInfo")
        {
            var maxHeroTranscendenceGradeRewardsByRarity = GetJson("MaxHeroTranscendenceGradeRewardsByRarity");
            // ConstVar.HeroRarityTypesAsString and ConstVar.HeroRarityTypes are walked in
            // parallel, so entry i of each must name the same rarity.
            for (int i = 0; i < ConstVar.HeroRarityTypesAsString.Length; ++i)
            {
                var maxTranscendenceGradeRewards = maxHeroTranscendenceGradeRewardsByRarity[
                    ConstVar.HeroRarityTypesAsString[i]].AsArray;
                List<JSONNode> transcendenceGradeRewardsList = new List<JSONNode>();
                for (int j = 0; j < maxTranscendenceGradeRewards.Count; ++j)
                {
                    transcendenceGradeRewardsList.Add(maxTranscendenceGradeRewards[j]);
                }

                // Dictionary.Add throws if two positions map to the same rarity.
                _MaxHeroTranscendenceGradeRewardsByRarity.Add(ConstVar.HeroRarityTypes[i], transcendenceGradeRewardsList);
            }
        }

        public List<JSONNode> GetMaxHeroTranscendenceGradeRewardsByRarity(MyEnum.HeroRarityType heroRarityType)
        {
            // Throws KeyNotFoundException for a rarity that was never loaded;
            // ExistMaxHeroTranscendenceGradeRewardsByRarity checks for that first and also treats
            // an empty list as absent.
            return _MaxHeroTranscendenceGradeRewardsByRarity[heroRarityType];
        }

        public bool ExistMaxHeroTranscendenceGradeRewardsByRarity(MyEnum.HeroRarityType heroRarityType)
        {
            if (_MaxHeroTranscendenceGradeRewardsByRarity.ContainsKey(heroRarityType))
            {
                return _MaxHeroTranscendenceGradeRewardsByRarity[heroRarityType].Count > 0;
            }

            return false;
        }

        public JSONNode EpisodeCostByHeroRarity
        {
            get
            {
                // The cast to object makes this a plain reference check and bypasses JSONNode's
                // overloaded equality operator.
                if (null == (object) _jEpisodeCostByHeroRarity)
                {
                    _jEpisodeCostByHeroRarity = GetJson("EpisodeCostByHeroRarity");
                }

                return _jEpisodeCostByHeroRarity;
            }
            private set { _jEpisodeCostByHeroRarity = value; }
        }

        public int GetEpisodeCostAsIntByHeroRarity(MyEnum.HeroRarityType heroRarityType)
        {
            // The enum's numeric value indexes the rarity name array, so that array must follow
            // the enum's order.
            var rarityType = ConstVar.HeroRarityTypesAsString[(int) heroRarityType];

            if (EpisodeCostByHeroRarity.ContainsKey(rarityType))
            {
                return EpisodeCostByHeroRarity[rarityType].AsInt;
            }

            // A rarity missing from the config costs 0.
            return 0;
        }

        public string GetEpisodeCostAsStringByHeroRarity(MyEnum.HeroRarityType heroRarityType)
        {
            return EpisodeCostToString(GetEpisodeCostAsIntByHeroRarity(heroRarityType));
        }

        public string EpisodeCostToString(int cost)
        {
            // Each distinct cost adds one cached entry, and entries are never removed.
            if (false == _EpisodeCostToString.ContainsKey(cost))
            {
                _EpisodeCostToString.Add(cost, cost.ToString());
            }

            return _EpisodeCostToString[cost];
        }
    }
}
