/*
 * Reuses SummonTempleMileageRewardInfo under its own table name, with _keyMileage set to
 * "EquipmentMileage".
 */
namespace TableUtils
{
	public class SummonTempleEquipmentMileageRewardInfo : SummonTempleMileageRewardInfo
	{
		public SummonTempleEquipmentMileageRewardInfo()
			: base("SummonTempleEquipmentMileageRewardInfo")
		{
			_keyMileage = "EquipmentMileage";
		}
	}
}
