using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GameSession;

// Equipment list, reinforce, seals and the sub-inventory, opened as the game opens them, on the server stand-in's data.
[Collection("game")]
public class EquipmentInventoryTests
{
    public EquipmentInventoryTests(GameSession session) { }

    static MyAccountInfo Account => MonoBehaviourSingleton<MyAccountInfo>.Instance;

    // Steps frames until the condition holds (real time passes only for HTTP answers).
    static AllEquipmentListPanel OpenEquipmentList()
    {
        Account.SetInt("option_AllEquipmentFilterTabList", 0);   // the saved filter: all
        var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/AllEquipmentListPanel"),
            MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<AllEquipmentListPanel>();
        EngineLoop.Step();
        return panel;
    }

    static string[] ListedIds(AllEquipmentListPanel panel) =>
        Enumerable.Range(0, panel.EquipmentListDisplayedLayout.ItemCount)
            .Select(i => panel.EquipmentListDisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(i).GetEquipmentId()).ToArray();

    [Fact]
    public void EquipmentIsReinforcedTranscendedAndTransformed()
    {
        // the list's item opens the equipment's info, whose reinforce button leads to its instant reinforce
        var list = OpenEquipmentList();
        var item = list.EquipmentListDisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(Array.IndexOf(ListedIds(list), "e6"));
        Assert.True(EventSystem.Click(item.EquipmentIconAttacher.Get<EquipmentIcon>().Button.gameObject));
        EngineLoop.Step();
        var info = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInfoPopup").GetComponentInChildren<EquipmentInfoPopup>();
        Assert.Equal("Lv.11", info.LevelText.text);
        Assert.Equal(2, info.SealSlotContainer.childCount);
        Assert.True(EventSystem.Click(info.ReinforceButton.gameObject));
        EngineLoop.Step();
        var reinforce = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentReinforcePopup").GetComponentInChildren<EquipmentReinforcePopup>();
        Assert.True(EventSystem.Click(reinforce.InstantReinforceButton.gameObject));
        EngineLoop.Step();
        var confirm = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInstantReinforceConfirmPopup").GetComponentInChildren<EquipmentInstantReinforceConfirmPopup>();
        Assert.Equal("Lv.12", confirm.LevelText_After.text);
        Assert.True(EventSystem.Click(confirm.CostButtonAttacher.Get<CostButton>().gameObject));
        StepUntil(() => Account.Equipments.Value["e6"]["Level"].AsInt == 12);
        Assert.NotNull(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInstantReinforceResultPopup"));
        Assert.Equal("Lv.12", info.LevelText.text);
        UnityEngine.Object.Destroy(list.gameObject);

        // transcend e4 (Mythic) with the unequipped e8 of the same kind
        var transcend = Popup<EquipmentTranscendencePopup>("EquipmentTranscendencePopup", Account.Equipments.Value["e4"]);
        Assert.False(transcend.TranscendenceButton.interactable);
        var victim = transcend.VictimEquipmentIconListDisplayedLayout.GetUsingItemByIndex<EquipmentIconListItem>(0);
        Assert.Equal("e8", victim.jEquipment["Id"].Value);
        Assert.True(EventSystem.Click(victim.EquipmentIconAttacher.Get<EquipmentIcon>().Button.gameObject));
        Assert.True(EventSystem.Click(transcend.TranscendenceButton.gameObject));
        StepUntil(() => !Account.Equipments.Value.ContainsKey("e8"));
        Assert.Equal(1, Account.Equipments.Value["e4"]["TranscendenceGrade"].AsInt);

        // transform e5 into another piece of its set
        var transform = Popup<EquipmentTransformConfirmPopup>("EquipmentTransformConfirmPopup", Account.Equipments.Value["e5"], "Eq001");
        Assert.True(EventSystem.Click(transform.CostButtonAttacher.Get<CostButton>().gameObject));
        StepUntil(() => Account.Equipments.Value["e5"]["Index"].Value == "Eq001");
    }

    [Fact]
    public void EquipmentListSortsAndFilters()
    {
        var panel = OpenEquipmentList();
        Func<string, int> level = id => Account.Equipments.Value[id]["Level"].AsInt;
        Assert.Equal(Account.Equipments.Value.Keys.OrderBy(id => id), ListedIds(panel).OrderBy(id => id));
        Assert.Equal(ListedIds(panel).Select(level).OrderByDescending(l => l), ListedIds(panel).Select(level));   // by level, highest first
        Assert.Contains(Account.Equipments.Value.Count.ToString(), panel.EquipmentCountText.text);

        Assert.True(EventSystem.Click(panel.EquipmentListSortUpDownToggleButton.gameObject));   // lowest first
        Assert.Equal(ListedIds(panel).Select(level).OrderBy(l => l), ListedIds(panel).Select(level));
        EngineLoop.Step();
        Assert.True(panel.EquipmentListDisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(0).EquipmentIconAttacher.gameObject.activeSelf);   // the rows still show
        Assert.True(EventSystem.Click(panel.EquipmentListSortUpDownToggleButton.gameObject));

        var tabs = panel.EquipmentFilterTabList.GetComponentsInChildren<TabButton>();
        Assert.True(EventSystem.Click(tabs[7].gameObject));   // Set: the Mythic pieces
        Assert.All(ListedIds(panel), id => Assert.Contains(Account.Equipments.Value[id]["Index"].Value, new[] { "Eq001", "Eq002" }));
        Assert.True(EventSystem.Click(tabs[4].gameObject));   // Earring: slot 3
        Assert.All(ListedIds(panel), id => Assert.Equal("Eq003", Account.Equipments.Value[id]["Index"].Value));
        Assert.NotEmpty(ListedIds(panel));
        Assert.True(EventSystem.Click(tabs[0].gameObject));
        UnityEngine.Object.Destroy(panel.gameObject);
    }

    [Fact]
    public void TheSetSortListsEachSetWithItsPieces()
    {
        var panel = OpenEquipmentList();
        panel.EquipmentListSortDropdown.value = (int)MyEnum.EquipmentSortType.Set;
        var set = panel.EquipmentSetListCustomLayout.GetUsingItemByIndex<AllEquipmentSetListItem>(0);
        int pieces = Account.Equipments.Value.Values.Count(e => e["Index"].Value == "Eq001" || e["Index"].Value == "Eq002");
        Assert.Equal("Dragon Set(" + pieces + ")", set.SetNameText.text);
        Assert.Equal(pieces, set.EquipmentSetListCustomLayout.ItemCount);
        panel.EquipmentListSortDropdown.value = 0;
        UnityEngine.Object.Destroy(panel.gameObject);
    }

    [Fact]
    public void SealCollectionFiltersTheSealsByColor()
    {
        var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/EquipmentSealCollectionPanel"),
            MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<EquipmentSealCollectionPanel>();
        EngineLoop.Step();
        Func<string[]> shown = () => panel.GetComponentsInChildren<EquipmentSealCollectionItem>().Select(i => i.EquipmentSealName.text).ToArray();
        Assert.Equal(new[] { "Seal 1", "Seal 2" }, shown());
        var tabs = panel.FilterTabList.GetComponentsInChildren<TabButton>();
        Assert.True(EventSystem.Click(tabs[2].gameObject));   // Blue
        Assert.Equal(new[] { "Seal 2" }, shown());
        Assert.True(EventSystem.Click(tabs[1].gameObject));   // Red
        Assert.Equal(new[] { "Seal 1" }, shown());
        UnityEngine.Object.Destroy(panel.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void MaxLevelRisesWithTranscendenceUpToTheLastGrade()
    {
        Assert.Equal(10, Util.GetMaxEquipmentLevel("0", "Mythic", MyEnum.EquipmentSlot.Weapon));
        Assert.True(Util.IsMaxEquipmentLevel(10, "0", "Mythic", MyEnum.EquipmentSlot.Weapon));
        Assert.False(Util.IsMaxEquipmentLevel(10, "1", "Mythic", MyEnum.EquipmentSlot.Weapon));
        var grades = TableUtils.Tables.EquipmentTranscendenceInfo;
        Assert.Equal(3, grades.GetMaxTranscendenceGrade("Mythic", MyEnum.EquipmentSlot.Weapon));
        Assert.True(grades.IsMaxEquipmentTranscendence(3, "Mythic", MyEnum.EquipmentSlot.Weapon));
        Assert.False(grades.IsMaxEquipmentTranscendence(2, "Mythic", MyEnum.EquipmentSlot.Weapon));
        Assert.False(Util.IsEquipmentTranscendencable(MyEnum.EquipmentRarityType.Rare, MyEnum.EquipmentSlot.Weapon));
    }

    [Fact]
    public void ManageSealPopupPutsASealIntoTheSelectedSlot()
    {
        // the answer names the request's equipment and slot: the seal lands on e5, in the slot the popup shows changed
        var popup = Popup<EquipmentManageSealPopup>("EquipmentManageSealPopup", "e5");
        var seal = popup.TileList.GetItem<EquipmentSealListItem>(0, false);
        Assert.Equal("s1", seal.Id);
        Assert.True(EventSystem.Click(seal.gameObject));
        EngineLoop.Step();
        Assert.True(EventSystem.Click(popup.CostButton.gameObject));
        StepUntil(() => Account.Equipments.Value["e5"]["Seals"].Count == 1);
        Assert.Equal("Type1", Account.Equipments.Value["e5"]["Seals"][0]["Type"].Value);
        Assert.Equal("500%", popup.SealSlotContainer.GetComponentInChildren<EquipmentSealSlotItem_ForManageSeal>().StatValue.text);
        Assert.EndsWith("Dragon Armor", popup.EquipmentName.text);
    }

    [Fact]
    public void PiecesShardsAndSelectBoxesShowTheirOwnIcons()
    {
        var icon = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PropertyIcon")).GetComponent<PropertyIcon>();
        icon.Init("Piece", "Hero001", 12);
        Assert.Equal("Hero001", icon.DynamicItemGameObject.GetComponent<PieceIcon>().PieceIndex);
        icon.Init("Shard", "Hero002", 30);
        Assert.True(icon.DynamicItemGameObject.GetComponent<ShardIcon>().Icon.gameObject.activeSelf);
        icon.Init("SelectBox", "SelectBox1", 1);
        Assert.Equal("SelectBox1", icon.DynamicItemGameObject.GetComponent<SelectBoxIcon>().SelectBoxIndex);
        Assert.Equal("1", icon.Count.text);
        UnityEngine.Object.Destroy(icon.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void SubInventoryWithdrawsTheSelectedEquipmentAndJungleMapsAreSold()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.SubInventory, null, new object[0]);
        var panel = MonoBehaviourSingleton<SubInventoryPanel>.Instance;
        StepUntil(() => Account.EquipmentSubInventory.GetDataCount(1) == 1);
        panel.SubInventoryDropDown.value = panel.SubInventoryDropDown.options.Count - 1;   // the equipment sub-inventory
        EngineLoop.Step();
        Assert.StartsWith("Equipment", panel.SubInventoryDropDown.captionText.text);
        Assert.Equal("1", panel.CountText.text);

        var item = panel.EquipmentContainer.DisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(0);
        Assert.Equal("e7", item.GetEquipmentId());
        Assert.True(EventSystem.Click(panel.EquipmentContainer.BatchManageSelectPopupButton.gameObject));   // select by rarity, slot, grade
        EngineLoop.Step();
        var select = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentBatchSelectPopup").GetComponentInChildren<EquipmentBatchSelectPopup>();
        var filter = select.RarityToggleTileList.GetComponentsInChildren<UnityEngine.UI.Toggle>().First(t => t.isOn);
        Assert.True(EventSystem.Click(filter.gameObject));   // a filter is unchecked, then checked again
        Assert.False(filter.isOn);
        Assert.True(EventSystem.Click(filter.gameObject));
        Assert.True(select.ConfirmButton.interactable);
        Assert.True(EventSystem.Click(select.ConfirmButton.gameObject));
        Assert.Equal("Selected 1", panel.EquipmentContainer.SelectedCountText.text);
        Assert.True(EventSystem.Click(panel.EquipmentContainer.WithDrawButton.gameObject));
        StepUntil(() => Account.Equipments.Value.ContainsKey("e7"));
        Assert.Equal(0, Account.EquipmentSubInventory.GetDataCount(1));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel(true);

        // jungle maps: sell all of the checked difficulties and grades
        var sell = Popup<JungleMapBatchSellPopup>("JungleMapBatchSellPopup");
        Assert.Equal("Total 1", sell.DescText.text);
        Assert.True(EventSystem.Click(sell.BatchSellButton.gameObject));
        StepUntil(() => !Account.InventoryJungleMaps.Value.ContainsKey("j1"));
        Assert.NotNull(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("CommonRewardSimplePopup"));

        // an owned piece's icon shows its tooltip when pressed
        var piece = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PieceIcon"), sell.transform).GetComponent<PieceIcon>();
        piece.Init(Account.InventoryPieces.Value.Childs.First()["Index"].Value);
        piece.EnableClickTooltip = true;
        EngineLoop.Step();
        Assert.True(EventSystem.Click(piece.Button.gameObject));
        Assert.Equal("Arthur Piece", UnityEngine.Object.FindObjectOfType<TooltipPiece>().Name.text);
    }

    [Fact]
    public void SelectBoxMarksThePickedRewardAndAsksToConfirmIt()
    {
        var popup = Popup<SelectBoxPopup>("SelectBoxPopup", MyEnum.SelectBoxPopupType.Income, "p1", "SelectBox1", null);
        var items = popup.Container.GetComponentsInChildren<PropertyIconAndName>();
        Assert.Equal(3, items.Length);
        Assert.Single(items, i => i.transform.Find("Recommended").gameObject.activeSelf);
        Assert.True(EventSystem.Click(items[1].gameObject));
        Assert.Equal(new[] { false, true, false }, items.Select(i => i.transform.Find("Selected").gameObject.activeSelf));
        Assert.Equal(items[1].GetPropertyIcon()._productIndex, popup._SelectedPropertyIconAndName.GetPropertyIcon()._productIndex);

        Assert.True(EventSystem.Click(popup.SelectItemButton.gameObject));
        EngineLoop.Step();
        Assert.NotNull(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("PropertyIconConfirmPopup"));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }
}
