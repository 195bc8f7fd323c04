/*
 * Groups every point reward row at construction by its EpisodeIndex value and sorts each group by
 * RequirePoint, ascending. A lookup then returns one episode difficulty's rewards in the order
 * that points unlock them. The grouped lists are built once and handed to callers as they are.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class EpisodePointRewardInfo : TableInfoBase
    {
        public
 Dictionary<string, List<JSONNode>>
 _EpisodePointRewardInfosByEpisodeIndex;

        public EpisodePointRewardInfo() : base("EpisodePointRewardInfo")
        {
            _EpisodePointRewardInfosByEpisodeIndex = new Dictionary<string, List<JSONNode>>();
            var jEpisodePointRewardInfoList = GetTable();
            foreach (var key in jEpisodePointRewardInfoList.Keys)
            {
                var jEpisodePointRewardInfo = jEpisodePointRewardInfoList[key];
                // Rows with the same EpisodeIndex go into one list, and the first row seen for a
                // key creates that list.
                var episodeDifficultyIndex = jEpisodePointRewardInfo["EpisodeIndex"].Value;
                List<JSONNode> list = null;
                if (_EpisodePointRewardInfosByEpisodeIndex.ContainsKey(episodeDifficultyIndex))
                {
                    list = _EpisodePointRewardInfosByEpisodeIndex[episodeDifficultyIndex];
                }
                else
                {
                    list = new List<JSONNode>();
                    _EpisodePointRewardInfosByEpisodeIndex.Add(episodeDifficultyIndex, list);
                }

                list.Add(jEpisodePointRewardInfo);
            }
			//sort by required point, ascending.
			foreach (var kvp in _EpisodePointRewardInfosByEpisodeIndex)
            {
                // List.Sort is not stable, so rows with equal RequirePoint may end up in any order
                // relative to each other; points 50, 10 and 30 sort to 10, 30 and 50.
                kvp.Value.Sort((l, r) =>
                {
                    if (l["RequirePoint"].AsInt < r["RequirePoint"].AsInt)
                    {
                        return -1;
                    }
                    else if (l["RequirePoint"].AsInt > r["RequirePoint"].AsInt)
                    {
                        return 1;
                    }

                    return 0;
                });
            }
        }

        public List<JSONNode> GetEpisodePointRewardInfosBy(string episodeDifficultyIndex)
        {
            if (_EpisodePointRewardInfosByEpisodeIndex.ContainsKey(episodeDifficultyIndex))
            {
                return _EpisodePointRewardInfosByEpisodeIndex[episodeDifficultyIndex];
            }

            // Callers must handle null when a key has no rewards; EventShopProductInfo returns an
            // empty list in the same case.
            return null;
        }
    }
}
