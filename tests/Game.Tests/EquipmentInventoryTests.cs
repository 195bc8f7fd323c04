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
        Account.SetInt("option_AllEquipmentFilterTabList", 0);   // the saved filter: all, highest level first
        Account.SetBool("option_AllEquipmentListSortUpDownToggleButton", false);
        var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/AllEquipmentListPanel"),
            MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<AllEquipmentListPanel>();
        EngineLoop.Step();
        return panel;
    }

    static string[] ListedIds(AllEquipmentListPanel panel) =>
        Enumerable.Range(0, panel.EquipmentListDisplayedLayout.ItemCount)
            .Select(i => panel.EquipmentListDisplayedLayout.GetUsingItemByIndex<AllEquipmentListItem>(i).GetEquipmentId()).ToArray();

    static GameObject IconButton(AllEquipmentListPanel panel, string id) => panel.EquipmentListDisplayedLayout
        .GetUsingItemByIndex<AllEquipmentListItem>(Array.IndexOf(ListedIds(panel), id)).EquipmentIconAttacher.Get<EquipmentIcon>().Button.gameObject;

    static T Window<T>(string name) where T : Component
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow(name);
        return window != null ? window.GetComponentInChildren<T>() : null;
    }

    [Fact]
    public void EquipmentIsReinforcedAndTranscended()
    {
        // the list's item opens the equipment's info, whose reinforce button leads to its instant reinforce
        var list = OpenEquipmentList();
        Assert.True(EventSystem.Click(IconButton(list, "e4")));
        EngineLoop.Step();
        var info = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInfoPopup").GetComponentInChildren<EquipmentInfoPopup>();
        Assert.Equal("Lv.9", info.LevelText.text);
        Assert.Equal(2, info.SealSlotContainer.childCount);
        Assert.True(EventSystem.Click(info.ReinforceButton.gameObject));
        EngineLoop.Step();
        var reinforce = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentReinforcePopup").GetComponentInChildren<EquipmentReinforcePopup>();
        Assert.True(EventSystem.Click(reinforce.InstantReinforceButton.gameObject));
        EngineLoop.Step();
        var confirm = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInstantReinforceConfirmPopup").GetComponentInChildren<EquipmentInstantReinforceConfirmPopup>();
        Assert.Equal("Lv.10", confirm.LevelText_After.text);
        Assert.True(EventSystem.Click(confirm.CostButtonAttacher.Get<CostButton>().gameObject));
        StepUntil(() => Account.Equipments.Value["e4"]["Level"].AsInt == 10);
        Assert.NotNull(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("EquipmentInstantReinforceResultPopup"));
        Assert.Equal("Lv.10", info.LevelText.text);
        Assert.Equal("Dragon Sword", info.EquipmentSubPanel.NameText.text);   // the answer is e4's own record
        UnityEngine.Object.Destroy(list.gameObject);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();

        // transcend e8 (Mythic Dragon Sword Lv.1) with an unequipped Dragon Sword
        var transcend = Popup<EquipmentTranscendencePopup>("EquipmentTranscendencePopup", Account.Equipments.Value["e8"]);
        Assert.False(transcend.TranscendenceButton.interactable);
        var victim = transcend.VictimEquipmentIconListDisplayedLayout.GetUsingItemByIndex<EquipmentIconListItem>(0);
        string victimId = victim.jEquipment["Id"].Value;
        Assert.True(EventSystem.Click(victim.EquipmentIconAttacher.Get<EquipmentIcon>().Button.gameObject));
        Assert.True(EventSystem.Click(transcend.TranscendenceButton.gameObject));
        StepUntil(() => !Account.Equipments.Value.ContainsKey(victimId));
        Assert.Equal("Lv.1/15", transcend.EquipmentLevelText.text);   // the popup's own record has the new grade
        Assert.Equal("Transcendence 1/3", transcend.EquipmentTranscendenceText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void TransformEndsOnItsRewardAndThenShowsTheNewEquipment()
    {
        // e5 (Dragon Armor) from its info, through the transform popup and its confirm, into a Dragon Sword
        var info = Popup<EquipmentInfoPopup>("EquipmentInfoPopup", null, Account.Equipments.Value["e5"]);
        Assert.True(EventSystem.Click(info.TransformButton.gameObject));
        EngineLoop.Step();
        var transform = Window<EquipmentTransformPopup>("EquipmentTransformPopup");
        Assert.True(EventSystem.Click(transform.CanBeResultEquipmentIconAttachers[0].GetComponentInChildren<EquipmentIcon>().Button.gameObject));
        Assert.True(EventSystem.Click(transform.CostButtonAttacher.Get<CostButton>().gameObject));
        EngineLoop.Step();
        Assert.True(EventSystem.Click(Window<EquipmentTransformConfirmPopup>("EquipmentTransformConfirmPopup").CostButtonAttacher.Get<CostButton>().gameObject));
        StepUntil(() => Account.Equipments.Value["e5"]["Index"].Value == "Eq001");
        EngineLoop.Step();
        Assert.Equal("CommonRewardSimplePopup", MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel().name);
        Assert.All(new[] { "EquipmentTransformConfirmPopup", "EquipmentTransformPopup", "EquipmentInfoPopup" },
            name => Assert.Null(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow(name)));
        Assert.True(EventSystem.Click(MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("CommonRewardSimplePopup").CloseButton.gameObject));
        EngineLoop.Step();
        Assert.Equal("Dragon Sword", Window<EquipmentInfoPopup>("EquipmentInfoPopup").EquipmentSubPanel.NameText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void ManageModeSellsTheSelectedEquipmentForTheirGold()
    {
        var panel = OpenEquipmentList();
        Assert.True(EventSystem.Click(panel.ManageModeButton.gameObject));
        Assert.True(EventSystem.Click(IconButton(panel, "e2")));   // Iron Ring, 200 gold
        Assert.True(EventSystem.Click(IconButton(panel, "e3")));   // Wood Sword, 100 gold
        Assert.True(EventSystem.Click(panel.UIForManageMode_.SellButton.gameObject));
        EngineLoop.Step();
        Assert.True(EventSystem.Click(Window<CostConfirmPopup>("CostConfirmPopup").ConfirmCostButtonAttacher.Get<CostButton>().gameObject));
        StepUntil(() => !Account.Equipments.Value.ContainsKey("e2") && !Account.Equipments.Value.ContainsKey("e3"));
        Assert.DoesNotContain("e2", ListedIds(panel));
        var rewards = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("CommonRewardSimplePopup").GetComponentsInChildren<CommonRewardSimple>();
        Assert.Equal(new[] { "x200", "x100" }, rewards.Select(reward => reward.Count.text));
        UnityEngine.Object.Destroy(panel.gameObject);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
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
        Assert.True(EventSystem.Click(tabs[1].gameObject));   // Weapon: slot 0, the swords
        Assert.All(ListedIds(panel), id => Assert.Contains(Account.Equipments.Value[id]["Index"].Value, new[] { "Eq001", "Eq004" }));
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
        // the answer is e1's own record with the seal in the slot asked, and the seal is spent
        var popup = Popup<EquipmentManageSealPopup>("EquipmentManageSealPopup", "e1");
        var seal = popup.TileList.GetItem<EquipmentSealListItem>(0, false);
        Assert.Equal("s1", seal.Id);
        Assert.Equal("[+5%]", seal.Desc.text);   // Seal 1's StatValue from its table
        Assert.True(EventSystem.Click(seal.gameObject));
        EngineLoop.Step();
        Assert.True(EventSystem.Click(popup.CostButton.gameObject));
        StepUntil(() => Account.Equipments.Value["e1"]["Seals"].Count == 1);
        var e1 = Account.Equipments.Value["e1"];
        Assert.Equal(new[] { "Eq002", "6", "0", "Type1" }, new[] { e1["Index"].Value, e1["Level"].Value, e1["Seals"][0]["Slot"].Value, e1["Seals"][0]["Type"].Value });
        Assert.False(Account.InventoryEquipmentSeals.Value.ContainsKey("s1"));
        Assert.Equal("5%", popup.SealSlotContainer.GetComponentInChildren<EquipmentSealSlotItem_ForManageSeal>().StatValue.text);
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

        // the equipment list's manage mode puts the selected e6 into storage 1
        var list = OpenEquipmentList();
        Assert.True(EventSystem.Click(list.ManageModeButton.gameObject));
        Assert.True(EventSystem.Click(IconButton(list, "e6")));
        Assert.True(EventSystem.Click(list.UIForManageMode_.SubInventoryButton.gameObject));
        list.UIForManageMode_.SubInventoryDropDown.value = 0;
        StepUntil(() => !Account.Equipments.Value.ContainsKey("e6"));
        Assert.Equal("e6", Account.EquipmentSubInventory.GetDataList(1).Single()["Id"].Value);
        UnityEngine.Object.Destroy(list.gameObject);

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
