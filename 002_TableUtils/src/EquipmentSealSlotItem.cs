/*
 * Draws one equipment seal slot. An empty slot shows the colour-keyed placeholder image and an
 * empty-slot message; a filled slot shows its seal type's image and formatted stat value. Slot
 * records which slot the item stands for.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class EquipmentSealSlotItem : MonoBehaviour
{
	#region Property

	public Image Image = null;
	public CustomText Desc = null;

	#endregion // Property



	#region Var

	private JSONNode _jSealData;

	#endregion // Var



	#region Property

	public int Slot { get; private set; }

	#endregion // Property



	public void Init(int slot, string sealColor, JSONNode jSealData)
	{
		Slot = slot;
		_jSealData = jSealData;

		// A null jSealData means nothing is equipped in this slot, so sealColor picks the image
		// and message.
		if (_jSealData == null)
		{
			string texPath = ResourceManager.GetEquipmentSealImagePath() + "Seal_" + sealColor;
			// The sprite is reloaded only when the current one is missing or named differently
			// from the path.
			if (!string.IsNullOrEmpty(texPath) && (Image.sprite == null || Image.sprite.name != texPath))
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(texPath, Image, MyEnum.RESOURCE_GROUP.USE_INSTANT);
				Image.enabled = true;
			}
			else
			{
				Image.enabled = false;
			}
			Desc.SetText("{EquipmentSealSlot_EmptyMessage}", "{EquipmentSealColor_" + sealColor + "}");
		}
		else
		{
			string sealType = _jSealData["Type"].Value;
			float statValue = _jSealData["Value"].AsFloat;

			// The image name comes from the type table, not from the equipped seal entry.
			JSONNode jTypeData = TableUtils.Tables.EquipmentSealTypeInfo.Get(sealType);
			string texPath = ResourceManager.GetEquipmentSealImagePath() + jTypeData["ImageName"].Value;
			if (!string.IsNullOrEmpty(texPath) && (Image.sprite == null || Image.sprite.name != texPath))
			{
				MonoBehaviourSingleton<ResourceManager>.Instance.LoadSprite(texPath, Image, MyEnum.RESOURCE_GROUP.USE_INSTANT);
				Image.enabled = true;
			}
			else
			{
				Image.enabled = false;
			}
			Desc.SetText(Util.GetEquipmentSealStatValueString(sealType, statValue, true, false, false, false, true));
		}
	}
}
