using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSubPanel : MonoBehaviour
{
    public PrefabAttacher EquipmentIconAttacher;
    public CustomText NameText;

    public void Init(JSONNode jEquipment, JSONNode jCompareEquipment, HeroData heroData)
    {
        EquipmentIconAttacher.Get<EquipmentIcon>().Init(jEquipment);
        NameText.SetText(TableUtils.Tables.EquipmentInfo.Get(jEquipment["Index"].Value)["Name"].Value);
    }
}
