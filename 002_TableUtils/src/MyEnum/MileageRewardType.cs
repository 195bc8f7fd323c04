namespace MyEnum
{
    public enum MileageRewardType
    {
        None,
        Mileage,
        EquipmentMileage,
    }
}
