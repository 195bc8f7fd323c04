/*
 * Shows one equipment entry in a list: its icon, its set name, the portrait of the hero wearing
 * it, and a checkbox used in selection mode. SetData stores the equipment JSON and two callbacks,
 * then hides every child view, so nothing appears until UpdateDisplayedItem fills the views from
 * that JSON. The selection state is not owned here. UpdateSelectType asks the supplied getter for
 * the state, keyed by the equipment Id. A click either opens an info popup (state None), or
 * reports the toggled state through the change callback and then reads the state back.
 */
using System;
using MyEnum;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllEquipmentListItem : CustomLayoutItem, IDisplayedListItem
{
    public PrefabAttacher EquipmentIconAttacher;

    public CustomText SetNameText;
    public AtlasRawImage HeroIconAtlasRawImage;
    public Toggle CheckBoxToggle;

    public JSONNode jEquipment { get; private set; }
    public AllEquipmentItem_SelectType SelectType { get; set; }
    private Func<string, AllEquipmentItem_SelectType> _funcGetSelectType;
    private Action<string, AllEquipmentItem_SelectType> _onSelectTypeChanged;
    private bool _isShowHeroIconOrEquippedLineImage = true;

    public string GetEquipmentId()
    {
        return jEquipment["Id"].Value;
    }

    private void Awake()
    {
        // Clicks on the icon go to OnClickThisButton. The checkbox stays hidden until
        // UpdateSelectType decides otherwise.
        EquipmentIconAttacher.Get<EquipmentIcon>().OverrideOnClick(OnClickThisButton);
        CheckBoxToggle.SetActive(false);
    }

    private void OnEnable()
    {
    }

    public void SetData(JSONNode jEquipment,
        Func<string, AllEquipmentItem_SelectType> funcGetSelectType,
        Action<string, AllEquipmentItem_SelectType> onSelectTypeChanged,
        bool isShowHeroIconOrEquippedLineImage = true)
    {
        this.jEquipment = jEquipment;
        _isShowHeroIconOrEquippedLineImage = isShowHeroIconOrEquippedLineImage;
        // Reset to None until UpdateSelectType queries the getter, so a click that comes before
        // that opens the info popup.
        this.SelectType = AllEquipmentItem_SelectType.None;
        this._funcGetSelectType = funcGetSelectType;
        this._onSelectTypeChanged = onSelectTypeChanged;

        EquipmentIconAttacher.SetActive(false);
        SetNameText.SetActive(false);
        HeroIconAtlasRawImage.SetActive(false);
    }

    public void UpdateDisplayedItem()
    {
        if (jEquipment == null)
            return;

        EquipmentIconAttacher.SetActive(true);
        EquipmentIconAttacher.Get<EquipmentIcon>().Init(jEquipment, _isShowHeroIconOrEquippedLineImage);

        SetNameText.text = TableUtils.Tables.EquipmentSetInfo.GetSetNameByEquipmentIndex(jEquipment["Index"].Value, true);
        // Hidden whenever the set-name lookup returns an empty string.
        SetNameText.SetActive(!string.IsNullOrEmpty(SetNameText.text));

        if (_isShowHeroIconOrEquippedLineImage)
        {
            string equippedHeroId =
                MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroIdByEquippedEquipmentId(
                    jEquipment["Id"].Value);
            // A null or empty hero Id means no hero has this equipment equipped, so the portrait
            // stays hidden.
            bool isEquipped = !string.IsNullOrEmpty(equippedHeroId);
            HeroIconAtlasRawImage.SetActive(isEquipped);

            if (isEquipped)
            {
                HeroData equippedHeroData =
                    MonoBehaviourSingleton<MyAccountInfo>.Instance.GetHeroData(equippedHeroId);
                // The portrait name comes from the HeroDirectionInfo table row at the hero's
                // direction index.
                string heroIconName =
                    JSONManager.GetSJObject("HeroDirectionInfo", true)[equippedHeroData.HeroDirectionIndex][
                        "PortraitName"].Value;
                Singleton<TextureAtlasManager>.Instance.GetImage(
                    TextureAtlasManager.KIND.PORTRAIT, heroIconName,
                    HeroIconAtlasRawImage, true);
            }
        }

        UpdateSelectType();
    }

    public void UpdateSelectType()
    {
        if (jEquipment == null)
            return;

        SelectType = _funcGetSelectType.Invoke(jEquipment["Id"].Value);
        // The checkbox shows for any state other than None and is ticked only for Selected.
        CheckBoxToggle.SetActive(SelectType != AllEquipmentItem_SelectType.None);
        CheckBoxToggle.isOn = SelectType == AllEquipmentItem_SelectType.Selected;
    }

    public void OnClickThisButton(EquipmentIcon equipmentIcon)
    {
        if (jEquipment == null)
            return;

        if (SelectType == AllEquipmentItem_SelectType.None)
        {
            var popupCreateData = new PopupWindow.PopupCreateData(
                POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON);
            popupCreateData._closeType = POPUPWINDOW_CLOSETYPE.CLOSE_BUTTON;
            object[] args = {
                null,
                this.jEquipment, // Equipment data
            };
            MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EquipmentInfoPopup",
                "{Equipment_WindowTitle_Info}", args, popupCreateData, true);
        }
        else
        {
            // Selectable flips to Selected and Selected flips back to Selectable. Any other
            // non-None value maps to None.
            var newSelectType = AllEquipmentItem_SelectType.None;
            if (SelectType == AllEquipmentItem_SelectType.Selectable)
                newSelectType = AllEquipmentItem_SelectType.Selected;
            else if (SelectType == AllEquipmentItem_SelectType.Selected)
                newSelectType = AllEquipmentItem_SelectType.Selectable;

            if (_onSelectTypeChanged != null)
                _onSelectTypeChanged(jEquipment["Id"].Value, newSelectType);
            // Reads the state back from the getter instead of assigning newSelectType, so the
            // checkbox shows whatever the owner actually stored.
            UpdateSelectType();
        }
    }
}
