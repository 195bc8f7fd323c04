using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class SummonTempleMileageRewardInfo : TableInfoBase
    {
        protected string _keyMileage;

        public SummonTempleMileageRewardInfo() : this("SummonTempleMileageRewardInfo")
        {
            _keyMileage = "Mileage";
        }

        protected SummonTempleMileageRewardInfo(string tableName) : base(tableName)
        {
        }

        // 필요 마일리지 순으로 정렬된 보상 정보
        public List<JSONNode> GetMileageRewardInfos()
        {
            return GetTable().Childs.OrderBy(j => j[_keyMileage].AsInt).ToList();
        }
    }
}
