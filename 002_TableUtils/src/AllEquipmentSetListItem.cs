/*
 * Shows one equipment set as a header with the set name and item count, followed by one child row
 * per equipment. SetData rebuilds the rows at once. Each row gets its selection getter and setter
 * from the AllEquipmentListPanel singleton, so that panel must exist when this runs.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllEquipmentSetListItem : CustomLayoutItem
{
    public CustomLayoutManager EquipmentSetListCustomLayout;
    public LayoutGroup EquipmentSetListLayoutGroup;
    public RectTransform EquipmentSetListRectTransform;

    public CustomText SetNameText;

    private List<JSONNode> _jEquipments;
    private HeroData _heroData;

    public void SetData(List<JSONNode> jEquipments, HeroData heroData)
    {
        this._jEquipments = jEquipments;
        this._heroData = heroData;

        UpdateUI();
    }

    public void UpdateUI()
    {
        // An empty list leaves the previous header and rows untouched. The name is taken from the
        // first entry, so three pieces give "Name(3)".
        if (_jEquipments.Count == 0)
            return;

        // Set set name and count
        SetNameText.text = string.Format("{0}({1})",
            TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(_jEquipments[0]["Index"].Value, true),
            _jEquipments.Count);

        // Equipment info list update
        EquipmentSetListCustomLayout.ReleaseAll();

        foreach (var eachJEquipment in _jEquipments)
        {
            var allEquipmentListItem = EquipmentSetListCustomLayout.Get<AllEquipmentListItem>(true);
            allEquipmentListItem.SetData(eachJEquipment,
                MonoBehaviourSingleton<AllEquipmentListPanel>.Instance.GetSelectType,
                MonoBehaviourSingleton<AllEquipmentListPanel>.Instance.SetSelectState,
                true);
            allEquipmentListItem.UpdateDisplayedItem();
        }

        // Rebuild layout intant
        EquipmentSetListLayoutGroup.enabled = false;
        EquipmentSetListLayoutGroup.enabled = true;

        LayoutRebuilder.ForceRebuildLayoutImmediate(EquipmentSetListRectTransform);
    }
}
