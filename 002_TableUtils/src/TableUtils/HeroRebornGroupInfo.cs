using System.Collections.Generic;

namespace TableUtils
{
    public class HeroRebornGroupInfo : TableInfoBase
    {
        private Dictionary<string, List<string>> _heroEvolveIndicesByRebornHeroGroupIndex = new Dictionary<string, List<string>>();

        public HeroRebornGroupInfo() : base("HeroRebornGroupInfo")
        {
            foreach (var jHeroRebornGroupInfo in GetTable().Childs)
            {
                var rebornHeroGroupIndex = jHeroRebornGroupInfo["RebornHeroGroupIndex"].Value;
                if (!_heroEvolveIndicesByRebornHeroGroupIndex.ContainsKey(rebornHeroGroupIndex))
                {
                    _heroEvolveIndicesByRebornHeroGroupIndex.Add(rebornHeroGroupIndex, new List<string>());
                }

                _heroEvolveIndicesByRebornHeroGroupIndex[rebornHeroGroupIndex].Add(jHeroRebornGroupInfo["HeroEvolveIndex"].Value);
            }
        }

        public List<string> GetHeroEvolveIndicesByRebornHeroGroupIndex(string rebornHeroGroupIndex)
        {
            if (_heroEvolveIndicesByRebornHeroGroupIndex.ContainsKey(rebornHeroGroupIndex))
            {
                return _heroEvolveIndicesByRebornHeroGroupIndex[rebornHeroGroupIndex];
            }

            return new List<string>();
        }
    }
}
