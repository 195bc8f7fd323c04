using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[Collection("game")]
public class HeroTests
{
    public HeroTests(GameSession session) { }

    static void Frames(int n = 30) { for (int i = 0; i < n; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(2); } }

    static MyAccountInfo Account { get { return MonoBehaviourSingleton<MyAccountInfo>.Instance; } }

    [Fact]
    public void PromotionGradeResetConfirmShowsTheHeroAndItsCostAndConfirms()
    {
        bool confirmed = false;
        var hero = Account.GetHeroData("h1");
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("PromotionGradeResetConfirmPopup", "{PromotionGradeReset}",
            new object[] { hero, new JSONArray(), 5000, (System.Action)(() => confirmed = true) });
        EngineLoop.Step();
        var popup = window.GetComponentInChildren<PromotionGradeResetConfirmPopup>();
        Assert.Equal("5,000", popup.ConfirmButton.CostText.text);
        Assert.True(EventSystem.Click(popup.ConfirmButton.gameObject));
        EngineLoop.Step();
        Assert.True(confirmed);
        Assert.True(window == null);
    }

    [Fact]
    public void HeroRatingBoardWritesARatingAndShowsMine()
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("HeroRatingBoardPopup", "{HeroRatingBoard}", new object[] { "Hero001" });
        Frames();
        var board = window.GetComponentInChildren<HeroRatingBoardPopup>();
        GameSession.StepUntil(() => board.HeroRatingInfoSet.Info.gameObject.activeSelf);   // the hero's rating summary
        Assert.Equal(new[] { "4.2", "3.6", "3.9" }, new[] { board.HeroRatingInfoSet.PVPInfo, board.HeroRatingInfoSet.PVEInfo, board.HeroRatingInfoSet.Info }.Select(i => i.Rating.text));
        Assert.True(EventSystem.Click(board.WriteButton.gameObject));
        EngineLoop.Step();
        var write = Object.FindObjectsOfType<HeroRatingBoardWritePopup>().Single();
        EventSystem.Type(write.InputFieldContent.gameObject, "Strong hack");   // a banned word is refused
        Assert.True(EventSystem.Click(write.ConfirmButton.gameObject));
        var refused = Object.FindObjectsOfType<MessageWindow>().LastOrDefault(m => m.MessageText.text == "The review contains a banned word: hack");
        Assert.NotNull(refused);
        Object.Destroy(refused.gameObject);
        write.InputFieldContent.text = string.Empty;
        EventSystem.Type(write.InputFieldContent.gameObject, "Strong hero");
        Assert.True(EventSystem.Click(write.ConfirmButton.gameObject));
        for (int i = 0; i < 500 && write != null; i++) Frames(1);
        Assert.True(write == null);
        Assert.Contains("▼", board.FilterButtonMine.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Object.Destroy(window);
        EngineLoop.Step();
    }

    [Fact]
    public void CombinationSystemListsTheRecipesAndShowsTheMonthlyLimit()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.CombinationSystem);
        EngineLoop.Step();
        var panel = MonoBehaviourSingleton<CombinationSystemPanel>.Instance;
        var items = panel.GetComponentsInChildren<CombinationSystemItem>().Where(i => i.CombinationSystemTableInfo.Count > 0).ToList();
        Assert.Equal(new[] { "Comb1", "Comb2" }, items.Select(i => i.CombinationSystemTableInfo["Index"].Value));
        Assert.True(items[0].Alarm.activeSelf);
        Assert.False(items[1].Alarm.activeSelf);
        Assert.True(EventSystem.Click(items[0].gameObject));
        Assert.Contains("0/3", panel.CombinationUsageLimitText.text);
        Assert.True(panel.SelectItemButton.interactable);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    [Fact]
    public void CombiningPiecesSendsThePiecesIdAndShowsTheHeroMade()
    {
        string log = string.Empty;
        Application.LogCallback listen = (message, stack, type) => log += "\n" + type + " " + message;
        Application.logMessageReceived += listen;
        try
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.CombinationSystem);
            EngineLoop.Step();
            var panel = MonoBehaviourSingleton<CombinationSystemPanel>.Instance;
            Assert.True(EventSystem.Click(panel.GetComponentsInChildren<CombinationSystemItem>().First(i => i.CombinationSystemTableInfo["Index"].Value == "Comb1").gameObject));
            Assert.True(EventSystem.Click(panel.SelectItemButton.gameObject));
            EngineLoop.Step();
            Assert.True(EventSystem.Click(Object.FindObjectOfType<CombinationSystemMaterialPanel>().CostButton_.gameObject));
            EngineLoop.Step();
            Assert.True(EventSystem.Click(Object.FindObjectOfType<PropertyIconConfirmPopup>().CostButton_.gameObject));
            GameSession.StepUntil(() => Account.GetHeroData("h6") != null);
            EngineLoop.Step();
            Assert.Contains("\"Materials\":[{\"Type\":\"Piece\",\"Id\":\"pc1\",\"Count\":10}]", log);
            Assert.DoesNotContain("\nException ", log);
            var result = Object.FindObjectsOfType<CommonRewardSimplePopup>().Last();
            Assert.Equal("x1", result.GetComponentInChildren<CommonRewardSimple>().Count.text);
        }
        finally
        {
            Application.logMessageReceived -= listen;
            Account.CombinationUsagesByCombinationSystemIndex.Remove("Comb1");
            Account.ApplyChangedData(JSON.Parse("{\"Products\":[{\"Type\":\"Piece\",\"Id\":\"pc1\",\"Index\":\"Hero001\",\"Count\":12}],\"DeletedHeroIds\":[\"h6\"]}"), MyEnum.TapjoyWhence.NoTrack);
            MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        }
    }

    // A skill item hidden for want of a hero shows the next hero's skill and its level changes; a passive skill's tooltip needs no hero.
    [Fact]
    public void HeroSkillItemShowsTheHerosSkillAndTheTooltipNeedsNoHero()
    {
        var item = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/HeroSkillListItem")).GetComponent<HeroSkillListItem>();
        item.Init(null, 0);
        var hero = Account.GetAllHeroDataByUnitType(MyEnum.UnitType.Hero).First();
        item.Init(hero, 0);
        string skillIndex = hero.GetActiveSkillIndex(0);
        Assert.Equal(TableUtils.Tables.SkillDirectionInfo.Get(skillIndex)["Name"].Value, item.SkillName.text);
        item.SkillLevel.Value = HeroData.GetMaxSkillLevel();   // a level change reaches the item
        Assert.True(item.MaxLevelImage.activeSelf);

        HeroSkillListItem.ShowPassiveSkillTooltip(null, skillIndex, 1);
        Assert.StartsWith(item.SkillName.text, Object.FindObjectOfType<TooltipText>().TitleText.text);
        MonoBehaviourSingleton<TooltipManager>.Instance.RemoveAllTooltip();
        Object.Destroy(item.gameObject);
    }

    [Fact]
    public void BatchExtractionShowsTheExtractionRewardsAndTheHeroLeaves()
    {
        Account.SetString("Setting_HeroBatchExtract_EvolveGradeToggles", "False`False`False`False`True");   // saved when grade 5 was the highest
        var popup = GameSession.Popup<HeroBatchExtractPopup>("HeroBatchExtractPopup");
        Assert.Equal(6, popup.EvolveGradeTileList.ItemCount);
        foreach (var toggle in popup.GetComponentsInChildren<UnityEngine.UI.Toggle>())
            toggle.isOn = new[] { "Common", "Attacker", "5" }.Contains(toggle.name);
        Assert.Equal("Total 1", popup.DescText.text);   // h2
        int shown = Object.FindObjectsOfType<CommonRewardSimplePopup>().Length;
        try
        {
            Assert.True(EventSystem.Click(popup.ExtractBatchHeroButton.gameObject));
            EngineLoop.Step();
            Assert.True(EventSystem.Click(Object.FindObjectsOfType<MessageWindow>().Last().ConfirmButton.gameObject));   // a grade 5 hero asks first
            GameSession.StepUntil(() => Object.FindObjectsOfType<CommonRewardSimplePopup>().Length > shown);
            Assert.Null(Account.GetHeroData("h2"));
            var result = Object.FindObjectsOfType<CommonRewardSimplePopup>().Last();
            Assert.Equal(new[] { "x3,000", "x2" }, result.GetComponentsInChildren<CommonRewardSimple>().Select(r => r.Count.text));
        }
        finally
        {
            var login = GameSession.Await(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.Request("/user/login", BestHTTP.HTTPMethods.Post));
            Account.SetMyAccountWithKey("Heroes", new JSONArray { login["Heroes"].Childs.First(h => h["Id"].Value == "h2") }, false, true);
            MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
            EngineLoop.Step();
        }
    }

    [Fact]
    public void MasterInfoShowsAFriendAndRemovesIt()
    {
        GameSession.Await(MonoBehaviourSingleton<MyFriendsInfo>.Instance.Friend_AsObservable());
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("MasterInfoPopup", "{MasterInfo}", new object[] { "Lancer" });
        var popup = window.GetComponentInChildren<MasterInfoPopup>();
        for (int i = 0; i < 500 && !popup.RemoveFriend.gameObject.activeSelf; i++) Frames(1);
        Assert.Equal("Lancer", popup.Nickname.text);
        Assert.True(EventSystem.Click(popup.RemoveFriend.gameObject));
        EngineLoop.Step();
        var message = Object.FindObjectsOfType<MessageWindow>().Last();
        Assert.True(EventSystem.Click(message.ConfirmButton.gameObject));
        for (int i = 0; i < 500 && MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsMyFriend("Lancer"); i++) Frames(1);
        Assert.False(MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsMyFriend("Lancer"));
        Assert.True(popup.RequestFriend.gameObject.activeSelf);
        Object.Destroy(window);
        GameSession.Await(MonoBehaviourSingleton<MyFriendsInfo>.Instance.Friend_AsObservable());
    }

    [Fact]
    public void HeroStatsAndCombatPowerComeFromTheTablesAndCombinationNeedsTheMaterials()
    {
        var plain = new HeroData("Hero001", 3, 0, 0, 20, new[] { 1, 1 }, new JSONNode[0]);
        var higher = new HeroData("Hero001", 3, 0, 0, 30, new[] { 1, 1 }, new JSONNode[0]);
        var promoted = new HeroData("Hero001", 3, 0, 1, 20, new[] { 1, 1 }, new JSONNode[0]);
        Assert.True(higher.Stat.Value.Atk > plain.Stat.Value.Atk);
        Assert.True(higher.CombatPower.Value > plain.CombatPower.Value);
        Assert.Equal(plain.Stat.Value.Atk + 10, promoted.Stat.Value.Atk); // StatPerPromotionGrade
        Assert.True(promoted.CombatPower.Value > plain.CombatPower.Value);

        Assert.True(Util.IsCombinationSystemReady(TableUtils.Tables.CombinationSystemInfo.Get("Comb1"))); // 12 of 10 pieces
        Assert.False(Util.IsCombinationSystemReady(TableUtils.Tables.CombinationSystemInfo.Get("Comb2"))); // 30 of 50 shards
        Assert.True(Util.IsCombinationSystemReady(MyEnum.CombinationSystemTabType.Piece));
        Assert.False(Util.IsCombinationSystemReady(MyEnum.CombinationSystemTabType.Event));
    }
}
