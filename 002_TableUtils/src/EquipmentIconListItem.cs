using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentIconListItem : CustomLayoutItem, IDisplayedListItem
{
    public PrefabAttacher EquipmentIconAttacher;
    public GameObject AlphaCoverImageAttacher;
    public RawImage CombatPowerUpRawImage;
    public GameObject SelectedObject;

    public JSONNode jEquipment { get; private set; }

    public bool Selected
    {
        get { return SelectedObject.activeSelf; }
        set { SelectedObject.SetActive(value); }
    }

    public void SetData(JSONNode equipment)
    {
        jEquipment = equipment;
        Selected = false;
        UpdateDisplayedItem();
    }

    public void UpdateDisplayedItem()
    {
        if (jEquipment != null)
            EquipmentIconAttacher.Get<EquipmentIcon>().Init(jEquipment);
    }
}
