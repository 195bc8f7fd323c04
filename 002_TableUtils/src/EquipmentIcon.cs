using System;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentIcon : MonoBehaviour
{
    public ExtendButton Button;
    public CustomText LevelText;
    public CustomText NameText;

    public bool EnableClickTooltip = true;

    public string EquipmentIndex { get; private set; }
    public string EquipmentId { get; private set; }

    private int _level;
    private Action<EquipmentIcon> _onClick;

    public int Level
    {
        get { return _level; }
        set
        {
            _level = value;
            LevelText.SetText("{Lv.}", value);
        }
    }

    private void Awake()
    {
        Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_onClick != null)
                _onClick(this);
            else if (EnableClickTooltip)
                ShowTooltipEquipment(gameObject);
        });
    }

    public void Init(JSONNode jEquipment, bool isSetEquipCorner = false, bool autoHideIfNotOwnedCostume = false)
    {
        EquipmentIndex = jEquipment["Index"].Value;
        EquipmentId = jEquipment["Id"].Value;
        Level = jEquipment["Level"].AsInt;
        NameText.SetText(TableUtils.Tables.EquipmentInfo.Get(EquipmentIndex)["Name"].Value);
    }

    public void OverrideOnClick(Action<EquipmentIcon> onClick)
    {
        _onClick = onClick;
    }

    public void SetGuideTag(string guideTag)
    {
        Button.SetGuideTag(guideTag);
    }

    public void ShowTooltipEquipment(GameObject trigger)
    {
        MonoBehaviourSingleton<TooltipManager>.Instance.DisplayTooltipEquipment(EquipmentIndex, EquipmentId, Level, string.Empty, trigger ?? gameObject);
    }
}
