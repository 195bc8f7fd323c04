namespace MyEnum
{
    public enum AllEquipmentList_ManageModeType
    {
        None,
        Manage,
    }
}
