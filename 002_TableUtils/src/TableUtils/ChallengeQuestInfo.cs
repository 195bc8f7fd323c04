/*
 * Provides lookups over three challenge quest tables: the pack for a hero, the chapter rewards for
 * a pack, and the quests in a pack's chapter. The hero-to-pack map is built once in its
 * constructor. The reward and quest queries scan their table rows on every call, filtering on the
 * pack index string. The pack index returned by GetIndexByHeroIndex is the key the other queries
 * take.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class ChallengeQuestPackInfo : TableInfoBase
    {
        /// <summary>
        /// Filled only in the constructor, so it reflects the table as it was when this object was
        /// built.
        /// </summary>
        private Dictionary<string, string> PackInfosByHeroIndex = new Dictionary<string, string>(); 
        
        public ChallengeQuestPackInfo() : base(MyEnum.Table.ChallengeQuestPackInfo.ToString())
        {
            PackInfosByHeroIndex.Clear();
            foreach (var info in GetTable().Childs)
            {
                // When several rows share a HeroIndex, only the first row's Index is kept and
                // later rows are skipped.
                if (!PackInfosByHeroIndex.ContainsKey(info["HeroIndex"].Value))
                {
                    PackInfosByHeroIndex.Add(info["HeroIndex"].Value,info["Index"].Value);
                }
            }                        
        }
        
        public string GetIndexByHeroIndex(string heroIndex)
        {
            if(PackInfosByHeroIndex.ContainsKey(heroIndex))
            {
                return PackInfosByHeroIndex[heroIndex];
            }
            // An unknown hero yields an empty string rather than null.
            return string.Empty;
        }

    }
    public class ChallengeQuestChapterRewardInfo : TableInfoBase
    {
        public ChallengeQuestChapterRewardInfo() : base(MyEnum.Table.ChallengeQuestChapterRewardInfo.ToString())
        {
        }

        public int GetLastChapter(string challengeQuestPackIndex)
        {
            // Sorting by chapter in descending order puts the highest chapter first; for chapters
            // 1, 3 and 2 this returns 3, and a pack with no rows gives 0.
            var list = GetTable().Childs.Where(j => j["ChallengeQuestPackIndex"].Value == challengeQuestPackIndex).OrderByDescending(j => j["Chapter"].AsInt).ToList<JSONNode>();
            if (list.Count > 0)
            {
                return list[0]["Chapter"].AsInt;
            }
            return 0;
        }
        
        public List<JSONNode> GetRewards(string challengeQuestPackIndex)
        {
            // Returns every row of the pack, highest chapter first, or an empty list when there
            // are none.
            return GetTable().Childs.Where(j => j["ChallengeQuestPackIndex"].Value == challengeQuestPackIndex).OrderByDescending(j => j["Chapter"].AsInt).ToList<JSONNode>();
        }

        public JSONNode GetRewards(string challengeQuestPackIndex, int chapter)
        {
            // All matching rows share one chapter, so the descending order keeps table order and
            // the first matching row's Rewards node is returned; null when nothing matches.
            var list = GetTable().Childs.Where(j => j["ChallengeQuestPackIndex"].Value == challengeQuestPackIndex && j["Chapter"].AsInt == chapter).OrderByDescending(j => j["Chapter"].Value).Select(j => j["Rewards"]).ToList<JSONNode>();
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }
    }

    public class ChallengeQuestInfo : TableInfoBase
    {
        public ChallengeQuestInfo() : base(MyEnum.Table.ChallengeQuestInfo.ToString())
        {
        }
        
        public List<JSONNode> GetQuestList(string questPackIndex, int chapter)
        {
            List<JSONNode> findJsonNodes = new List<JSONNode>();
            foreach (var info in GetTable().Childs)
            {
                if (info["ChallengeQuestPackIndex"].Value == questPackIndex && info["Chapter"].AsInt == chapter)
                {
                    findJsonNodes.Add(info);
                }
            }

            // Sorted by Sequence ascending; OrderBy is stable, so rows with equal Sequence keep
            // their table order.
            return  findJsonNodes.OrderBy(j => j["Sequence"].AsInt).ToList<JSONNode>();
        }
        
        public int GetMaxChapter(string questPackIndex)
        {
            // DefaultIfEmpty(0) stops Max from throwing for a pack with no rows and returns 0
            // instead.
            return GetTable().Childs.Where(info => info["ChallengeQuestPackIndex"].Value == questPackIndex).Select(info => info["Chapter"].AsInt).DefaultIfEmpty(0).Max();
        }
        

    }
}
