/*
 * Scans every row of the arena daily participation reward table once, at construction, and keeps
 * the largest ParticipationCount, so callers can read the maximum without scanning again.
 */
using UnityEngine;

namespace TableUtils
{
    public class ArenaDailyParticipationRewardInfo : TableInfoBase
    {
        public ArenaDailyParticipationRewardInfo() : base("ArenaDailyParticipationRewardInfo")
        {
            var jArenaDailyParticipationRewardInfoList = GetTable();
            foreach (var arenaDailyParticipationRewardInfo in jArenaDailyParticipationRewardInfoList.Childs)
            {
                // The property starts at 0, so an empty table, or one with only negative counts,
                // yields 0; counts 3, 5 and 10 give 10.
                MaxParticipationCount = Mathf.Max(MaxParticipationCount,
                    arenaDailyParticipationRewardInfo["ParticipationCount"].AsInt);
            }
        }

        public int MaxParticipationCount { get; private set; }
    }
}
