/*
 * Caches each guide's RecommendMasterSkillIndices as a string list on first request, and checks
 * how many of a player's master skills fall within that list. The ref overload copies the cached
 * list into a list the caller owns. The returning overload hands out the cached list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class PveGameGuideInfo : TableInfoBase
    {
        /// <summary>
        /// Filled lazily, with one entry per guide index requested; entries are never removed.
        /// </summary>
        private
 Dictionary<string, List<string>>
 _recommendMasterSkillIndicesByPveGameGuideIndex = new Dictionary<string, List<string>>();

        public PveGameGuideInfo() : base("PveGameGuideInfo")
        {
        }

        public List<string> GetRecommendMasterSkillIndices_ByPveGameGuideIndex(string pveGameGuideIndex)
        {
            List<string>
 recommendMasterSkillIndices = null;
            if (_recommendMasterSkillIndicesByPveGameGuideIndex.ContainsKey(pveGameGuideIndex))
            {
                recommendMasterSkillIndices = _recommendMasterSkillIndicesByPveGameGuideIndex[pveGameGuideIndex];
            }
            else
            {
                recommendMasterSkillIndices = Get(pveGameGuideIndex)["RecommendMasterSkillIndices"].AsArray.GetAsList()
                    .Select(v => v.Value).ToList();
                _recommendMasterSkillIndicesByPveGameGuideIndex.Add(pveGameGuideIndex, recommendMasterSkillIndices);
            }

            // This is the cached instance, so a caller that changes it also changes what later
            // calls return.
            return recommendMasterSkillIndices;
        }

        public void GetRecommendMasterSkillIndices_ByPveGameGuideIndex(string pveGameGuideIndex,
            ref List<string> list)
        {
            var recommendMasterSkillIndices =
                GetRecommendMasterSkillIndices_ByPveGameGuideIndex(pveGameGuideIndex);
            // The caller's list must already exist, and its old contents are discarded.
            list.Clear();
            for (int i = 0; i < recommendMasterSkillIndices.Count; i++)
            {
                list.Add(recommendMasterSkillIndices[i]);
            }
        }

        public bool IsUsingAllRecommendMasterSkill(string pveGameGuideIndex, JSONArray masterSkills)
        {
            var recommandList = Tables.PveGameGuideInfo.GetRecommendMasterSkillIndices_ByPveGameGuideIndex(
                pveGameGuideIndex);
            int usingMasterSkillCount = 0;
            for (int i = 0; i < masterSkills.Count; i++)
            {
                // Each duplicate in masterSkills counts, so a recommended skill listed twice adds
                // two.
                if (recommandList.Contains(masterSkills[i].Value))
                {
                    usingMasterSkillCount++;
                }
            }

            // True with three or more matches, or when the matches equal the recommended count.
            // With A and B recommended and skills A, B and C, two matches equal two, so the result
            // is true; an empty recommended list with no matches is also true.
            return 3 <= usingMasterSkillCount || recommandList.Count == usingMasterSkillCount;
        }
    }
}
