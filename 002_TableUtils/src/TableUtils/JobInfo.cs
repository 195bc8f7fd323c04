/*
 * Finds every job row whose JobEventIndex equals the given value by scanning the whole table on
 * each call. It returns a new list, which is empty when nothing matches.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class JobInfo : TableInfoBase
    {
        public JobInfo() : base("JobInfo")
        {
        }

        public List<JSONNode> GetByJobEventIndex(string jobEventIndex)
        {
            List<JSONNode> jobInfos = new List<JSONNode>();

            foreach (var key in GetTable().Keys)
            {
                var jobInfo = GetTable()[key];

                if (jobInfo["JobEventIndex"].Value == jobEventIndex)
                {
                    jobInfos.Add(jobInfo);
                }
            }

            return jobInfos;
        }
    }
}
