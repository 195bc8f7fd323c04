/*
 * Answers the highest transcendence grade for equipment and whether a given grade has reached it,
 * taking rarity either as an enum or as its name. The grade comes from the table's last row and is
 * cached for all rarities and slots alike.
 */
using System;
using System.Linq;


namespace TableUtils
{
    public class EquipmentTranscendenceInfo : TableInfoBase
    {
        /// <summary>
        /// Zero means not yet read; if the last row's grade is itself 0, the table is read again on
        /// every call.
        /// </summary>
        private int _maxTranscendenceGrade;
        public EquipmentTranscendenceInfo() : base(MyEnum.Table.EquipmentTranscendenceInfo.ToString())
            {
            }

            public int GetMaxTranscendenceGrade(MyEnum.EquipmentRarityType rarity, MyEnum.EquipmentSlot equipmentSlot)
            {
                // Equipment that cannot transcend reports a maximum of 0 without touching the
                // table.
                if(!Util.IsEquipmentTranscendencable(rarity, equipmentSlot))
                    return 0;
                if(_maxTranscendenceGrade == 0 )
                {
                    _maxTranscendenceGrade = GetTable().Childs.Last()["TranscendenceGrade"].AsInt;
                }
                return _maxTranscendenceGrade;
            }

            public int GetMaxTranscendenceGrade(string rarity, MyEnum.EquipmentSlot equipmentSlot)
            {
                // Enum.Parse is case-sensitive here and throws on a name that is not a rarity.
                return GetMaxTranscendenceGrade((MyEnum.EquipmentRarityType) Enum.Parse(typeof(MyEnum.EquipmentRarityType), rarity), equipmentSlot);
            }

            public bool IsMaxEquipmentTranscendence(int currentTranscendence, MyEnum.EquipmentRarityType rarity, MyEnum.EquipmentSlot equipmentSlot)
            {
                // For equipment that cannot transcend, a current grade of 0 counts as the maximum.
                return GetMaxTranscendenceGrade(rarity, equipmentSlot) == currentTranscendence;
            }

            public bool IsMaxEquipmentTranscendence(int currentTranscendence, string rarity, MyEnum.EquipmentSlot equipmentSlot)
            {
                return GetMaxTranscendenceGrade(rarity, equipmentSlot) == currentTranscendence;
            }
        }

}
