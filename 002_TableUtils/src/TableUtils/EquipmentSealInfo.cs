/*
 * Two table wrappers that only bind the base lookups to tables named from MyEnum.Table values.
 */
namespace TableUtils
{
    public class EquipmentSealInfo : TableInfoBase
    {
        public EquipmentSealInfo() : base(MyEnum.Table.EquipmentSealInfo.ToString())
        {
        }
    }
    public class EquipmentSealTypeInfo : TableInfoBase
    {
	    public EquipmentSealTypeInfo() : base(MyEnum.Table.EquipmentSealTypeInfo.ToString())
	    {
	    }

    }
}
