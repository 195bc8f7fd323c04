/*
 * Scans every row of the castle daily participation reward table once, at construction, and keeps
 * the largest ParticipationCount, so callers can read the maximum without scanning again.
 */
using UnityEngine;

namespace TableUtils
{
    public class CastleDailyParticipationRewardInfo : TableInfoBase
    {
        public CastleDailyParticipationRewardInfo() : base("CastleDailyParticipationRewardInfo")
        {
            var jCastleDailyParticipationRewardInfoList = GetTable();
            foreach (var castleDailyParticipationRewardInfo in jCastleDailyParticipationRewardInfoList.Childs)
            {
                // The property starts at 0, so an empty table, or one with only negative counts,
                // yields 0; counts 4 and 7 give 7.
                MaxParticipationCount = Mathf.Max(MaxParticipationCount,
                    castleDailyParticipationRewardInfo["ParticipationCount"].AsInt);
            }
        }

        public int MaxParticipationCount { get; private set; }
    }
}
