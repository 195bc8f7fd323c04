/*
 * Finds every world job row whose WorldJobEventIndex equals the given value by scanning the whole
 * table on each call. It returns a new list, which is empty when nothing matches.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class WorldJobInfo : TableInfoBase
    {
        public WorldJobInfo() : base("WorldJobInfo")
        {
        }

        public List<JSONNode> GetByWorldJobEventIndex(string worldJobEventIndex)
        {
            List<JSONNode> worldJobInfos = new List<JSONNode>();

            foreach (var key in GetTable().Keys)
            {
                // GetTable is called again for every key, and each matching row node is added
                // directly to the result.
                var worldJobInfo = GetTable()[key];

                if (worldJobInfo["WorldJobEventIndex"].Value == worldJobEventIndex)
                {
                    worldJobInfos.Add(worldJobInfo);
                }
            }

            return worldJobInfos;
        }
    }
}
