using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class ParcelPackageInfo : TableInfoBase
    {
        public ParcelPackageInfo() : base("ParcelPackageInfo")
        {
        }

        /// <summary>
        /// Merges a parcel package's rewards so that entries with the same Type and Index appear
        /// once with their counts summed, keeping the order in which they were first seen. Rewards
        /// with no Index pass through without merging.
        /// </summary>
        public List<JSONNode> GetDistictRewards(string parcelPackageInfoIndex)
        {
            List<JSONNode> rewards = Get(parcelPackageInfoIndex)["Rewards"].AsArray.GetAsList();

            List<JSONNode> distictRewards = new List<JSONNode>();
            for (int i = 0; i < rewards.Count; ++i)
            {
                var reward = rewards[i];
                //custom reward
                if (false == reward.ContainsKey("Index"))
                {
                    // Custom rewards are added as the original nodes and never serve as merge
                    // targets.
                    distictRewards.Add(reward);
                    continue;
                }

                string rewardIndex = reward["Index"].Value;
                string rewardType = reward["Type"].Value;
                int rewardCount = reward["Count"].AsInt;

                bool matched = false;
                for (int j = 0; j < distictRewards.Count; ++j)
                {
                    var distictReward = distictRewards[j];
                    if (false == distictReward.ContainsKey("Index"))
                    {
                        //custom reward
                        continue;
                    }

                    if (distictReward["Type"].Value == rewardType && distictReward["Index"].Value == rewardIndex)
                    {
                        // This only ever adds to a JSONClass created below, because entries
                        // without an Index were skipped above.
                        distictReward["Count"].AsInt += rewardCount;
                        matched = true;
                        break;
                    }
                }

                if (false == matched)
                {
                    // A new JSONClass holds the merged entry and keeps only Type, Index and Count,
                    // so the table's row is left untouched. Rewards A×2, B×1 and A×3 yield A×5 and
                    // B×1.
                    JSONClass distinctReward = new JSONClass();
                    distinctReward["Type"] = rewardType;
                    distinctReward["Index"] = rewardIndex;
                    distinctReward["Count"].AsInt = rewardCount;
                    distictRewards.Add(distinctReward);
                }
            }

            return distictRewards;
        }
    }
}
