using SimpleJSON;

namespace TableUtils
{
    public class EquipmentStatInfo : TableInfoBase
    {
        public EquipmentStatInfo() : base("EquipmentStatInfo")
        {
        }

        public JSONNode GetByEquipmentIndex(string equipmentIndex)
        {
            return Get(Tables.EquipmentInfo.Get(equipmentIndex)["EquipmentStatIndex"].Value);
        }

        public JSONNode GetValueByEquipmentIndex(string equipmentIndex, string key)
        {
            return GetByEquipmentIndex(equipmentIndex)[key];
        }
    }
}
