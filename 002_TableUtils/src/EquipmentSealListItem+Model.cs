public partial class EquipmentSealListItem
{
	/// <summary>
	/// Placement outcome for one seal; Disable_ values make the item unselectable.
	/// </summary>
	public enum Type
	{
		None,
		Put,
		Reclamate,
		Change,
		Disable_Duplication,
		Disable_AlreadyMaxValue,
		Disable_MissMatchSealColor,
	}
}
