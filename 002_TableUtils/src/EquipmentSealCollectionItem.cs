/*
 * Builds one entry in the seal collection list from a seal table record. Init writes the record's
 * index into the icon, its name into the label and its parsed colour into a public field that the
 * panel reads when filtering.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;
using UniRx;

public class EquipmentSealCollectionItem : CustomLayoutItem
{
    public EquipmentSealIcon EquipmentSealIcon_;
    public Text EquipmentSealName;
    [HideInInspector]
    public MyEnum.EquipmentSealColor EquipmentSealColor;

    private string _equipmentSealIndex;
    private ExtendButton _thisButton;

    private void Awake()
    {
        _thisButton = GetComponentInChildren<ExtendButton>();
    }

    private void OnEnable() {
        _thisButton.OnClickAsObservable().TakeUntilDisable(this).Subscribe(
        _ => {
        }
    ).AddTo(this);
    }

    public void Init(JSONNode csvEquipmentSealInfo, JSONNode collectionInfo)
    {
        _equipmentSealIndex = csvEquipmentSealInfo["Index"].Value;
        EquipmentSealIcon_.Init(_equipmentSealIndex, false, false);
        EquipmentSealIcon_.EnableClickTooltip = true;

        EquipmentSealName.text = csvEquipmentSealInfo["Name"].Value;

        // Enum.Parse throws if the SealColor text matches no enum name. The parsed value is what
        // the panel's Refresh compares against the chosen tab.
        EquipmentSealColor = (MyEnum.EquipmentSealColor)Enum.Parse(typeof(MyEnum.EquipmentSealColor), csvEquipmentSealInfo["SealColor"].Value);
    }
}
