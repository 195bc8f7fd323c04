using UnityEngine.UI;

namespace TableUtils
{
    public class EquipmentSetInfo : TableInfoBase
    {
        public EquipmentSetInfo() : base("EquipmentSetInfo")
        {
        }

        // 세트 장비가 아니면 빈 문자열, translate 이면 번역된 세트 이름
        public string GetSetNameByEquipmentIndex(string equipmentIndex, bool translate = false)
        {
            var setGroupIndex = Tables.EquipmentInfo.Get(equipmentIndex)["SetGroupIndex"].Value;
            if (string.IsNullOrEmpty(setGroupIndex) || !Containskey(setGroupIndex))
            {
                return string.Empty;
            }

            var setName = Get(setGroupIndex)["Name"].Value;
            return translate ? CustomText.translateText(setName) : setName;
        }
    }
}
