using System;
using System.Linq;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GameSession;

// Background play and clear tickets, raid, battle UI, game ready: opened as the game opens them, on the server stand-in's data.
[Collection("game")]
public class BattleRaidTests
{
    readonly GameSession session;
    public BattleRaidTests(GameSession session) { this.session = session; }

    // Steps frames until the screen shows what a request answered (real time passes for the HTTP answer).
    [Fact]
    public void ClearTicketsPlayTheStageAndShowTheRewards()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady);
        MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Campaign, default(LoadScene.LastSceneData), JSON.Parse("{\"Difficulty\":\"Normal\",\"Act\":1,\"Step\":2}"));
        var popup = Popup<ContinuousCampaignClearTicketConditionPopup>("ContinuousCampaignClearTicketConditionPopup");
        Assert.Equal("5/5", popup.TargetPlayCountText.text);

        EventSystem.Click(popup.MinusButton.gameObject);   // one tap, one less
        Assert.Equal("4/5", popup.TargetPlayCountText.text);
        Assert.True(EventSystem.Click(popup.GameStartButton.gameObject));
        BackgroundPlayRewardPopup reward = null;
        StepUntil(() => (reward = UnityEngine.Object.FindObjectsOfType<BackgroundPlayRewardPopup>().FirstOrDefault()) != null);
        Assert.Equal("300", reward.GoldText.text);
        Assert.Equal("120", reward.ExpText.text);
        Assert.Equal(1, reward.RewardIconContainer.childCount);
        UnityEngine.Object.Destroy(reward.transform.root.gameObject);
        EngineLoop.Step();
    }

    static T Place<T>() where T : Component
    {
        var t = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + typeof(T).Name), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<T>();
        EngineLoop.Step();
        return t;
    }

    [Fact]
    public void TheContinuousGamesTargetRewardIsPickedFromTheBoxRewards()
    {
        var panel = Place<ContinuousGameConditionPanel>();
        panel.MyAwake();   // as ContinuousBackgroundPopup wakes it
        panel.WhenGetRewardToggle.isOn = true;
        Assert.True(EventSystem.Click(panel.WhenGetRewardContainer.ChangeTargetRewardButton.gameObject));
        EngineLoop.Step();
        var popup = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("ChangeTargetRewardPopup").GetComponentInChildren<ChangeTargetRewardPopup>();
        var items = popup.Content.GetComponentsInChildren<TargetRewardListItem>();
        Assert.Equal(2, items.Length);   // the gold and the rune of the box
        Assert.True(EventSystem.Click(items[1].SelectButton.gameObject));
        Assert.Equal("Rune1", panel.TargetRewardInfo.Value.Index);
        Assert.Equal(30, panel.TargetRewardInfo.Value.Count);   // the box's count for each of the 30 plays
        EngineLoop.Step();
        Assert.True(popup == null);
        UnityEngine.Object.Destroy(panel.gameObject);
    }

    [Fact]
    public void TheRampartUnlockRewardListShowsWhichDifficultyRewardsWereReceived()
    {
        var reward = Place<RampartUnlockReward>();
        reward.SetData(JSON.Parse("{\"UnlockedDifficultyLevel\":6,\"UsedUnlockedDifficultyLevel\":5}"));   // as RampartPanel hands it the rampart
        Assert.True(EventSystem.Click(reward.ShowRewardPopupButton.gameObject));
        EngineLoop.Step();
        var popup = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("RampartUnlockRewardListPopup").GetComponentInChildren<RampartUnlockRewardListPopup>();
        var items = popup.Content.GetComponentsInChildren<RampartUnlockRewardListItem>();
        Assert.Equal(new[] { "Difficulty 5", "Difficulty 10", "Difficulty 20" }, items.Select(item => item.NameText.text));
        Assert.Equal(new[] { true, false, false }, items.Select(item => item.AlphaCover.activeSelf));   // difficulty 5's was received
        UnityEngine.Object.Destroy(reward.gameObject);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void ARaidInviteShowsTheFriendAndAcceptingJoinsTheRaid()
    {
        RaidManager.Instance.AddRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, "Mage", 1, 1);
        RaidManager.Instance.AddRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, "Lancer", 1, 1);
        var popup = Popup<RaidPartyInvitesReceivePopup>("RaidPartyInvitesReceivePopup");
        RaidPartyInvitesReceiveListItem item = null;
        StepUntil(() => (item = popup.GetComponentsInChildren<RaidPartyInvitesReceiveListItem>().FirstOrDefault(i => i.NicknameText.text == "Lancer")) != null);
        Assert.Equal("Dragon Raid", item.RaidNameText.text);   // act 1's raid, step 1
        StepUntil(() => popup.GetComponentsInChildren<RaidPartyInvitesReceiveListItem>().Select(i => i.NicknameText.text).SequenceEqual(new[] { "Mage", "Lancer" }));   // oldest invite first

        Assert.True(EventSystem.Click(item.AcceptButton.gameObject));
        Assert.False(RaidManager.Instance.IsAleadyInvite(MyEnum.RaidPartyInviteType.Accept, "Lancer"));
        StepUntil(() => popup == null);
        // the raid game ready screen shows the party joined
        var ready = MonoBehaviourSingleton<RaidGameReadyPanel>.Instance;
        StepUntil(() => ready.gameObject.activeInHierarchy && ready.PartyMembersText.text == "Lancer\nIamStove");
        Assert.True(RaidManager.Instance.AmIInRaidParty());
        Assert.False(RaidManager.Instance.AmIRaidPartyHost());
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        RaidManager.Instance.ClearRaidPartyData();
        RaidManager.Instance.RemoveRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, "Mage");
    }

    // Joining Lancer's public raid from the chat: the ready screen lists my heroes, and a pick marks the hero with my number.
    [Fact]
    public void TheRaidReadyScreenMarksAPickedHeroWithMyPartyNumber()
    {
        session.Player.Run("popup ChatClickPopup \"Lancer\" true");
        session.Player.Run("click RaidJoinButton");
        Assert.True(EventSystem.Click(UnityEngine.Object.FindObjectsOfType<MessageWindow>().Single(m => m.MessageText.text == "Join Lancer's raid?").ConfirmButton.gameObject));
        StepUntil(() => RaidManager.Instance.AmIInRaidParty());
        var icons = MonoBehaviourSingleton<RaidGameReadyPanel>.Instance.HeroListContainer.GetComponentsInChildren<RaidGameReadyHeroIcon>();
        Assert.Equal(MyAccountInfo.Instance.GetAllHeroDataByUnitType(MyEnum.UnitType.Hero).Count(), icons.Length);

        Assert.True(EventSystem.Click(icons[0].Button.gameObject));
        Assert.Equal(MyEnum.RaidGameReadyHeroIconStateType.Selected, icons[0].RaidGameReadyHeroIconStateType);
        Assert.True(icons[0].HeroIcon.Selected);
        Assert.Equal("P2", icons[0].PlayerNumberText.text);   // Lancer hosts: I am the second
        Assert.Equal(ConstVar.RAID_PLAYER_COLORS[1], icons[0].PlayerNumberText.color);

        Assert.True(EventSystem.Click(icons[1].Button.gameObject));   // another pick frees the first
        Assert.Equal(MyEnum.RaidGameReadyHeroIconStateType.Selectable, icons[0].RaidGameReadyHeroIconStateType);
        Assert.Equal(string.Empty, icons[0].PlayerNumberText.text);
        Assert.Equal("P2", icons[1].PlayerNumberText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        RaidManager.Instance.ClearRaidPartyData();
    }

    [Fact]
    public void TheBossBarShowsTheBossTheBattleHoldsUntilItDies()
    {
        var battle = MonoBehaviourSingleton<BattleSceneManager>.Instance;
        battle.StartBattle(MyEnum.GAME_MODE.Campaign, JSON.Parse(
            "{\"Stages\":[{\"UserA\":{\"Nickname\":\"IamStove\"},\"UserB\":{\"Nickname\":\"Boss\",\"IsAi\":true,\"Heroes\":[{\"Id\":\"b1\",\"Index\":\"Hero002\",\"IsBoss\":true,\"Position\":1}]}}],\"MicroCmds\":[{\"Time\":0.5,\"Cmd\":\"Die\",\"HeroId\":\"b1\"}]}"));
        EngineLoop.Step();
        var bar = MonoBehaviourSingleton<Battle_Panel_Play>.Instance.GetComponentInChildren<BossUIBar>();
        var boss = battle.GetFieldHeroById("b1");
        Assert.Equal("Lena", bar._name.text);   // the bar's name is a CustomText (prefab file): the key is translated
        Assert.Same(boss, bar.Hero);

        EngineLoop.Advance(1f);
        Assert.True(boss.Death);
        Assert.Null(bar.Hero);
        battle.ExitBattle();
        EngineLoop.Step();
    }

    // A locked time rift tab counts down to its day's reset from the attendance day; before any attendance, nothing is left.
    [Fact]
    public void ALockedTimeRiftTabShowsNoTimeLeftBeforeTheFirstAttendance()
    {
        var attendance = MyAccountInfo.Instance.AttendanceInfo;
        var saved = attendance.Value;
        var tab = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TabButtonTimeRift")).GetComponent<TabButtonTimeRift>();
        try
        {
            attendance.Value = new JSONClass();
            tab.SetLock(true, DayOfWeek.Monday);
            Assert.Contains(CMDateTime.GetLeftTimeString(TimeSpan.Zero), tab.LeftTime.text);
        }
        finally
        {
            attendance.Value = saved;
            UnityEngine.Object.Destroy(tab.gameObject);
        }
    }

    [Fact]
    public void AFriendlyMatchFindsTheFriendAndOpensGameReady()
    {
        var popup = Popup<FriendlyMatchPopup>("FriendlyMatchPopup", "Lancer");
        Assert.Equal("Lancer", popup.NicknameInputField.text);
        // each mode's toggle is named by its mode, which the choice saves
        Assert.Equal(new[] { "RandomArena", "Arena" }, new[] { popup.RandomArenaToggle.name, popup.ArenaToggle.name });
        popup.ArenaToggle.isOn = true;
        Assert.Equal("Arena", MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_FriendModeType"));
        Assert.False(popup.RandomArenaToggle.isOn);
        popup.RandomArenaToggle.isOn = true;
        Assert.Equal("RandomArena", MonoBehaviourSingleton<MyAccountInfo>.Instance.GetString("Setting_FriendModeType"));

        Assert.True(EventSystem.Click(popup.StartMatchButton.gameObject));
        StepUntil(() => popup == null);
        Assert.Equal(MyEnum.GAME_MODE.Friend, MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode);
        Assert.True(MonoBehaviourSingleton<GameReadyPanel>.Instance.gameObject.activeInHierarchy);
        var gameInfo = (JSONNode)typeof(GameReadyPanel).GetField("_jGameInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MonoBehaviourSingleton<GameReadyPanel>.Instance);
        Assert.Equal("RandomArena", gameInfo["FriendModeType"].Value);   // what the match start sends
    }

    // The start's answer is shown as the battle, its commands move the bars, and its end answer's rewards are the result.
    [Fact]
    public void AFriendlyMatchIsPlayedToItsResult()
    {
        var popup = Popup<FriendlyMatchPopup>("FriendlyMatchPopup", "Lancer");
        Assert.True(EventSystem.Click(popup.StartMatchButton.gameObject));
        var ready = MonoBehaviourSingleton<GameReadyPanel>.Instance;
        StepUntil(() => popup == null);
        EngineLoop.Step();
        Assert.True(EventSystem.Click(ready.GetComponentsInChildren<GameReadyHeroIcon>().First().Button.gameObject));
        Assert.True(EventSystem.Click(ready.GameStartButton_.gameObject));
        StepUntil(() => Battle_Panel_Play.IsCreated() && Battle_Panel_Play.Instance.GetComponentsInChildren<HeroUIBar>().Length == 4);
        EngineLoop.Step();
        var play = Battle_Panel_Play.Instance;
        Func<string, UI_HPBar> bar = name => play.GetComponentsInChildren<UI_HPBar>().SingleOrDefault(b => b._nameText.text == name);
        Assert.Equal("1500/1500", bar("Arthur Lv.28")._hpText.text);
        Assert.NotNull(bar("Lena Lv.45"));

        EngineLoop.Advance(3.2f);
        Assert.Equal(new[] { "IamStove", "Lancer" }, play.GetComponentsInChildren<GodHeroes>().Select(g => g.Nickname.text).ToArray());
        Assert.Equal(new[] { "Aurora Lv.10" }, play.GetComponentsInChildren<GodHero>().Select(g => g.UiBar._nameText.text));   // my side's god, not on the heroes' bars
        Assert.Equal("600/1500", bar("Arthur Lv.28")._hpText.text);
        Assert.Single(bar("Kai Lv.30").GetComponentInParent<HeroUIBar>()._buffList.GetComponentsInChildren<BattleSkillIcon>());

        StepUntil(() => Battle_Panel_Result.IsCreated() && Battle_Panel_Result.Instance.isActiveAndEnabled);
        Assert.Null(bar("Arthur Lv.28"));
        Assert.Equal("800/1200", bar("Kai Lv.30")._hpText.text);
        var result = Battle_Panel_Result.Instance;
        Assert.Equal("Victory", result.ResultText.text);
        Assert.Equal("200", result.RewardContainer.GetComponentInChildren<CurrencyRewardInBattleResult>().RewardText.text);
        Assert.Equal("1", result.RewardContainer.GetComponentInChildren<BattleResultRewardItem>()._productIcon.Count.text);

        Assert.True(EventSystem.Click(result._exitButton.gameObject));
        EngineLoop.Step();
        Assert.False(Battle_Panel_Play.IsCreated());
        Assert.Same(ready.gameObject, MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel());
    }

    [Fact]
    public void TheRaidStaminaPlusButtonChargesStaminaForGems()
    {
        var info = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/RaidStaminaInfo"), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<RaidStaminaInfo>();
        EngineLoop.Step();
        Assert.True(EventSystem.Click(info.PlusButton.gameObject));   // wired in the prefab to OnClick
        var confirm = UnityEngine.Object.FindObjectsOfType<CostConfirmPopup>().Single(p => p.gameObject.activeInHierarchy);
        var cost = confirm.ConfirmCostButtonAttacher.Get<CostButton>();
        Assert.Equal("50", cost.CostText.text);
        Assert.True(EventSystem.Click(cost.gameObject));
        StepUntil(() => MonoBehaviourSingleton<MyAccountInfo>.Instance.RaidStamina.Value == 10);
        Assert.StartsWith("10<", info.StaminaText.text);
        UnityEngine.Object.Destroy(info.gameObject);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void TheMagicTowerRankingListsTheRanksAndMyRecord()
    {
        var popup = Popup<MagicTowerRankingListPopup>("MagicTowerRankingListPopup");
        StepUntil(() => popup.MagicTowerRankingList.ItemCount == 2);
        Assert.Equal("Sage", popup.MagicTowerRankingList.GetComponentInChildren<MagicTowerRankingListItem>().NameText.text);
        StepUntil(() => MonoBehaviourSingleton<MagicTowerPanel>.Instance.MagicTowerData["Floor"].AsInt == 12);
        Assert.True(EventSystem.Click(popup.TabList.GetTabButton(1).Button.gameObject));   // the friends' tab, then back
        Assert.True(EventSystem.Click(popup.TabList.GetTabButton(0).Button.gameObject));
        Assert.True(popup.MyRankingContainer.activeSelf);
        Assert.Equal("IamStove", popup.MyNicknameText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }
}
