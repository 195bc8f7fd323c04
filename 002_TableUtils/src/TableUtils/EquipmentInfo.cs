using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace TableUtils
{
    public class EquipmentInfo : TableInfoBase
    {
        public EquipmentInfo() : base("EquipmentInfo")
        {
        }

        public JSONNode GetEquipmentStatInfo(string equipmentIndex)
        {
            return Tables.EquipmentStatInfo.Get(Get(equipmentIndex)["EquipmentStatIndex"].Value);
        }

        public List<JSONNode> GetEquipmentInfosWithSameSetGroup(string equipmentIndex, bool includeSelf)
        {
            var setGroupIndex = Get(equipmentIndex)["SetGroupIndex"].Value;
            if (string.IsNullOrEmpty(setGroupIndex))
            {
                return new List<JSONNode>();
            }

            return GetTable().Childs
                .Where(j => j["SetGroupIndex"].Value == setGroupIndex && (includeSelf || j["Index"].Value != equipmentIndex))
                .ToList();
        }
    }
}
