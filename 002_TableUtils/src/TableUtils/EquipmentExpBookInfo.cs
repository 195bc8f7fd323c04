namespace TableUtils
{
    public class EquipmentExpBookInfo : TableInfoBase
    {
        public EquipmentExpBookInfo() : base("EquipmentExpBookInfo")
        {
        }
    }
}
