using System.Collections.Generic;
using SimpleJSON;

namespace TableUtils
{
    public class SummonTempleInfo : TableInfoBase
    {
        public Dictionary<string, List<JSONNode>> SummonTempleInfosGroupingByType { get; private set; }

        public SummonTempleInfo() : base("SummonTempleInfo")
        {
            SummonTempleInfosGroupingByType = new Dictionary<string, List<JSONNode>>();
            foreach (var jSummonTempleInfo in GetTable().Childs)
            {
                var type = jSummonTempleInfo["Type"].Value;
                if (!SummonTempleInfosGroupingByType.ContainsKey(type))
                {
                    SummonTempleInfosGroupingByType.Add(type, new List<JSONNode>());
                }

                SummonTempleInfosGroupingByType[type].Add(jSummonTempleInfo);
            }
        }
    }
}
