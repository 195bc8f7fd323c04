/*
 * Shows one hero's icon and the equipment in each slot. Awake opens hero management on the
 * equipment tab when the icon is clicked, shows the slot backgrounds, and creates one equipment
 * item per container. SetData only stores the hero, so UpdateDisplayedItem must run afterwards to
 * refresh the icon and items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 穿裝備的英雄格子
/// </summary>
public class AllEquipmentHeroListItem : CustomLayoutItem, IDisplayedListItem
{
    public HeroIcon HeroIcon;
    public AllEquipmentListItem AllEquipmentListItemPrefab;
    public GameObject[] SlotBGImage;
    public Transform[] EquipmentContainers;
    private HeroData _heroData;

    public List<AllEquipmentListItem> ListItem = new List<AllEquipmentListItem>();

    protected override void Awake()
    {
        base.Awake();

        HeroIcon.EnableClickTooltip = false;
        // The subscription ends when this object is destroyed, and a click before SetData does
        // nothing.
        HeroIcon.Button.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
        {
            if (_heroData == null) return;
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.HeroManage, () =>
            {
                MonoBehaviourSingleton<HeroManagePanel>.Instance.SetData(_heroData, MyEnum.HeroManageType.Equipment);
            });
        });

        for (int i = 0; i < SlotBGImage.Length; i++)
        {
            // The array index is cast to the slot enum, so SlotBGImage must follow the
            // EquipmentSlot order.
            MyEnum.EquipmentSlot slot = (MyEnum.EquipmentSlot)i;
            if (slot == MyEnum.EquipmentSlot.Earring || slot == MyEnum.EquipmentSlot.Necklace || slot == MyEnum.EquipmentSlot.Ring)
            {
                SlotBGImage[i].SetActive(MonoBehaviourSingleton<MenuConfigManager>.Instance.CheckUnlockCondition("EquipmentSlot_345", false));
            }
            else
            {
                SlotBGImage[i].SetActive(true);
            }
        }

        // ListItem ends up with exactly one item per container, so item i belongs to container i.
        ListItem.Clear();
        for (int i = 0; i < EquipmentContainers.Length; i++)
        {
            AllEquipmentListItem item = Instantiate(AllEquipmentListItemPrefab, EquipmentContainers[i]);
            ListItem.Add(item);
        }
    }

    public void SetData(HeroData heroData)
    {
        _heroData = heroData;
    }

    public void UpdateDisplayedItem()
    {
        if (_heroData == null) return;

        HeroIcon.Init(_heroData, MyEnum.HEROICON_TYPE.ONLY_ILE);

        for (int i = 0; i < ListItem.Count; i++)
        {
            // The hero's equipment list is read by container index, so it needs at least
            // ListItem.Count entries.
            var equipmentData = _heroData.Equipments[i].Value;
            var item = ListItem[i];

            // A slot counts as filled only when its data exists and has an "Id" key; otherwise its
            // item is hidden.
            bool hasData = equipmentData != null && equipmentData.ContainsKey("Id");
            item.SetActive(hasData);
            if (hasData)
            {
                item.SetData(equipmentData, MonoBehaviourSingleton<AllEquipmentListPanel>.Instance.GetSelectType, MonoBehaviourSingleton<AllEquipmentListPanel>.Instance.SetSelectState);
                item.UpdateDisplayedItem();
            }
        }
    }
}
