using System;
using System.Linq;
using System.Threading;
using SimpleJSON;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameSession;

[Collection("game")]
public class GuildTests
{
    readonly GameSession session;
    public GuildTests(GameSession session) { this.session = session; }

    // Steps frames until the condition holds (real time passes only for the server's answer).
    [Fact]
    public void TheGuildWarApplicationSendsTheChosenMembers()
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildWarApplicationPopup", "{GuildWarApplicationPopup}", new object[] { });
        EngineLoop.Step();
        var popup = window.GetComponentInChildren<GuildWarApplicationPopup>();
        var items = popup.GetComponentsInChildren<GuildWarApplicationListItem>();
        Assert.Equal(new[] { "IamStove", "Lancer", "Mage" }, items.Select(item => item.NicknameText.text).ToArray());
        Assert.True(items[0].CheckToggle.isOn && items[1].CheckToggle.isOn);   // the last guild war's members, chosen again
        items[1].CheckToggle.isOn = false;
        Assert.False(popup.ApplyButton.interactable);   // fewer than the guild war's minimum
        items[1].CheckToggle.isOn = true;
        Assert.Contains("2", popup.SelectedGuildMemberCountText.text);
        Assert.True(EventSystem.Click(popup.ApplyButton.gameObject));
        EngineLoop.Step();
        var confirm = UnityEngine.Object.FindObjectsOfType<MessageWindow>().Last();
        Assert.True(EventSystem.Click(confirm.ConfirmButton.gameObject));

        StepUntil(() => GuildWarManager.Instance.IsApplicationCompleted && window == null);
        Assert.True(GuildWarManager.Instance.AmIGuildWarMember);
        Assert.Equal(2, GuildWarManager.Instance.ApplicationMembers.Count);
    }

    [Fact]
    public void TheGuildRankingShowsItsWeeklyRewardsAndHowGuildPointsAreEarned()
    {
        var ranking = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildRankingPopup", "{GuildRanking}").GetComponentInChildren<GuildRankingPopup>();
        EngineLoop.Step();
        Assert.True(EventSystem.Click(ranking.ShowRankingRewardListPopupButton.gameObject));
        Assert.True(EventSystem.Click(ranking.ShowWayToGetGuildPointPopup.gameObject));
        EngineLoop.Step();
        var rewards = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("RankingRewardListPopup").GetComponentInChildren<RankingRewardListPopup>();
        Assert.Equal(5, rewards.Content.GetComponentsInChildren<RankingRewardListItem>().Length);   // ranks 1 to 3, top 10% and 50%
        var ways = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("WayToGetGuildPointPopup").GetComponentInChildren<WayToGetGuildPointPopup>();
        Assert.Equal(3, ways.Content.childCount);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void TheGuildNameChangeRenamesTheGuild()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("GuildNameChangePopup", "{GuildNameChangePopup}", new object[] { account.GuildInfo.Value.GuildName, null });
        EngineLoop.Step();
        var popup = window.GetComponentInChildren<GuildNameChangePopup>();
        var cost = popup.GetComponentInChildren<CostButton>();
        Assert.Equal("Dawn Knights", popup.GuildNameText.text);
        Assert.False(cost.interactable);

        Assert.True(EventSystem.Type(popup.NewGuildNameInputField.gameObject, "Iron Lions"));
        Assert.True(cost.interactable);
        Assert.True(EventSystem.Click(cost.gameObject));
        StepUntil(() => account.GuildInfo.Value.GuildName == "Iron Lions");   // the name typed
        EngineLoop.Step();
        Assert.True(window == null);
        account.GuildInfo.Value.GuildName = "Dawn Knights";
    }

    [Fact]
    public void TheGuildWarStateFollowsTheLifecycleOnTheMap()
    {
        Assert.True(session.Player.Run("panel GuildWarMapPanel"));
        var map = UnityEngine.Object.FindObjectsOfType<GuildWarMapPanel>().Single();
        var manager = GuildWarManager.Instance;
        var warId = manager.GuildWarId;
        manager.GuildWarId = string.Empty;   // the guild in no guild war
        var lifecycle = new JSONClass();
        lifecycle["Times"] = JSON.Parse("[{\"PrepareStartTime\":\"Sun 00:00\",\"MatchStartTime\":\"Sat 20:00\",\"FirstHalfStartTime\":\"Sat 21:00\",\"BreakStartTime\":\"Sat 22:00\",\"SecondHalfStartTime\":\"Sat 22:30\",\"RewardStartTime\":\"Sat 23:00\",\"EndTime\":\"Sat 23:59\"}]");
        try
        {
            foreach (var state in new[] { MyEnum.GuildWarStateType.Break, MyEnum.GuildWarStateType.FirstHalf, MyEnum.GuildWarStateType.Prepare })
            {
                lifecycle["State"] = state.ToString();
                manager.SetGuildWarLifecycleData(lifecycle);
                EngineLoop.Step();
                Assert.Equal(state, manager.GuildWarState.Value.GuildWarStateType);
                Assert.Equal(manager.GetGuildWarStateEndAt(state), manager.GuildWarState.Value.EndAt);
                // no guild war joined: the map is blocked, with the state's name
                Assert.True(map.Block_Container.activeSelf);
                Assert.Equal(Util.FormatTranslationString("GuildWarStateIng_" + state), map.Block_TitleText.text);
                if (state != MyEnum.GuildWarStateType.Prepare)
                    Assert.Equal(Util.FormatTranslationString("GuildWar_NotJoinedGuildWar"), map.Block_LeftTimeText.text);
            }
            Assert.Equal(DayOfWeek.Saturday, manager.GetGuildWarStateBy(MyEnum.GuildWarStateType.FirstHalf).StartAt.DayOfWeek);

            manager.SetGuildWarLifecycleData(new JSONClass());
            Assert.Equal(MyEnum.GuildWarStateType.None, manager.GuildWarState.Value.GuildWarStateType);
            Assert.Equal(MyEnum.GuildWarStateType.None, manager.GetGuildWarStateBy(MyEnum.GuildWarStateType.Prepare).GuildWarStateType);
        }
        finally
        {
            lifecycle["State"] = "Prepare";
            manager.SetGuildWarLifecycleData(lifecycle);
            manager.GuildWarId = warId;
            UnityEngine.Object.Destroy(map.gameObject);
            EngineLoop.Step();
        }
    }

    [Fact]
    public void AGuildWarInItsBattlePhaseShowsItsCurrentState()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var manager = GuildWarManager.Instance;
        Assert.True(session.Player.Run("panel GuildWarMapPanel"));
        var map = UnityEngine.Object.FindObjectsOfType<GuildWarMapPanel>().Single();
        map.Init();
        var guild = new JSONClass();
        guild["GuildId"] = "g1";
        guild["GuildWarId"] = "gw1";
        guild["GuildWarLifecycle"] = JSON.Parse(manager.GuildWarLifecycleData.ToString());
        guild["GuildWarLifecycle"]["State"] = "FirstHalf";
        try
        {
            account.SetGuildData(guild);   // the guild's answer: matched, in the first half
            StepUntil(() => manager.GuildWarDataInitialized && map.GuildWarMapScoreB.GuildNameText.text == "Storm Riders");
            Assert.Equal(MyEnum.GuildWarTeamType.A, manager.MyGuildWarTeamType);
            Assert.True(map.GuildWarMapTimer.gameObject.activeSelf);
            Assert.True(EventSystem.Click(map.ShowGuildWarCurrentStatePopupButton.gameObject));
            EngineLoop.Step();
            var rows = UnityEngine.Object.FindObjectsOfType<GuildWarCurrentStateListItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
            Assert.Equal(new[] { "160", "150" }, rows.Select(r => r.ContributePointText.text));   // IamStove (me) first, then Lancer
            StepUntil(() => rows.All(r => r.MasterIconAttacher.Get<MasterIcon>().LevelText.text != ""));
            Assert.Equal(new[] { "Lv.32", "Lv.28" }, rows.Select(r => r.MasterIconAttacher.Get<MasterIcon>().LevelText.text));   // each member's own detail
        }
        finally
        {
            guild["GuildWarId"] = "";
            guild["GuildWarLifecycle"]["State"] = "Prepare";
            account.SetGuildData(guild);
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
            UnityEngine.Object.Destroy(map.gameObject);
            EngineLoop.Step();
        }
        Assert.False(manager.GuildWarDataInitialized);
    }

    // The map in the guild war's first half, with the war's data from the server stand-in.
    GuildWarMapPanel OpenGuildWarMap()
    {
        GameSession.Await(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetGuild_AsObservable());   // the guild, in gw1's first half
        StepUntil(() => GuildWarManager.Instance.GuildWarDataInitialized && GuildWarManager.Instance.SpotDatas.Count == 3);
        Assert.True(session.Player.Run("panel GuildWarMapPanel"));
        return UnityEngine.Object.FindObjectsOfType<GuildWarMapPanel>().Single();
    }

    // An attack on the other guild's spot: the spot's defenders, my attack team, the battle, and its result on the map.
    [Fact]
    public void AGuildWarAttackIsPlayedToItsBattleResult()
    {
        var map = OpenGuildWarMap();
        Assert.Equal(MyEnum.GuildWarStateType.FirstHalf, GuildWarManager.Instance.GuildWarState.Value.GuildWarStateType);
        try
        {
            Assert.True(EventSystem.Click(map.GuildWarSpotsContainer.transform.Find("3").GetComponent<GuildWarSpot>().Button.gameObject));   // the enemy's tower
            EngineLoop.Step();
            var spot = MonoBehaviourSingleton<GuildWarSpotInfoPanel>.Instance;
            var rows = spot.GetComponentsInChildren<GuildWarSpotTeamListItem>();
            Assert.Equal(new[] { "Rook", "Rook" }, rows.Select(r => r.NicknameText.text));
            Assert.Equal(new[] { "600", "540" }, rows[0].CombatPowerTexts.Take(2).Select(t => t.text));
            Assert.True(rows[0].Selected);
            Assert.Equal("Lancer", rows[1].BattleInfoNicknameText.text);   // already under attack

            Assert.True(EventSystem.Click(spot.AttackButton.gameObject));
            EngineLoop.Step();
            var select = UnityEngine.Object.FindObjectsOfType<GuildWarAttackSelectTeamPopup>().Single();
            var scroll = select.GodTileList.GetItem<GuildWarSpellScrollListItem>(0, false);
            Assert.Equal("Fire Scroll", scroll.Name.text);
            Assert.Equal("2", scroll.Count.text);
            var team = select.AttackTeamTileList.GetItem<GuildWarAttackTeamListItem>(0, false);
            Assert.Equal(new[] { "827", "669", "638" }, team.CombatPowerTexts.Select(t => t.text));
            Assert.True(EventSystem.Click(select.GuildWarAttackStartButton.gameObject));   // no team chosen yet: refused
            EngineLoop.Step();
            Assert.Equal("Select an attack team.", UnityEngine.Object.FindObjectsOfType<MessageWindow>().Last().MessageText.text);
            Assert.True(EventSystem.Click(team.Button.gameObject));
            Assert.True(EventSystem.Click(select.GuildWarAttackStartButton.gameObject));

            StepUntil(() => Battle_Panel_Result.IsCreated() && Battle_Panel_Result.Instance.isActiveAndEnabled);
            Assert.True(select == null);   // the lobby's popups close as the battle opens
            Assert.True(EventSystem.Click(Battle_Panel_Result.Instance._exitButton.gameObject));
            GuildWarBattleResultPopup result = null;
            StepUntil(() => (result = UnityEngine.Object.FindObjectsOfType<GuildWarBattleResultPopup>().FirstOrDefault()) != null);
            Assert.Equal("We took Rook's neutral spot.", result.DescText.text);
            Assert.Equal(new[] { "50", "65" }, new[] { result.OldAttackContributePointText.text, result.CurrentAttackContributePointText.text });   // with my defence points
        }
        finally
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
            UnityEngine.Object.Destroy(map.gameObject);
            EngineLoop.Step();
        }
    }

    [Fact]
    public void TheGuildWarHistoryListsOurAttacksAndOurDefences()
    {
        var map = OpenGuildWarMap();
        try
        {
            Assert.True(EventSystem.Click(map.ShowGuildWarHistoryPopupButton.gameObject));
            EngineLoop.Step();
            var history = UnityEngine.Object.FindObjectsOfType<GuildWarHistoryPopup>().Single();
            var attack = history.GuildWarHistoryTileList.GetItem<GuildWarHistoryListItem>(0, false);
            Assert.Equal(1, history.GuildWarHistoryTileList.ItemCount);
            Assert.Equal("IamStove", attack.AttackerNicknameText.text);
            Assert.Equal("+15", attack.AttackerContributePointText.text);
            Assert.True(attack.VictoryFlag.activeSelf);
            Assert.True(EventSystem.Click(history.TabList.GetTabButton(1).Button.gameObject));
            var defence = history.GuildWarHistoryTileList.GetItem<GuildWarHistoryListItem>(0, false);
            Assert.Equal("Rook", defence.AttackerNicknameText.text);
            Assert.Equal("+10", defence.DefenderContributePointText.text);
            Assert.True(defence.VictoryFlag.activeSelf);   // held
        }
        finally
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
            UnityEngine.Object.Destroy(map.gameObject);
            EngineLoop.Step();
        }
    }

    [Fact]
    public void TheLastGuildWarsResultShowsOnceAndItsContributionRewardIsReceived()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        account.SetString("LastCheckedGuildWarResultId", string.Empty);
        var rewards = Popup<GuildWarRewardPopup>("GuildWarRewardPopup", (object)null);
        var result = UnityEngine.Object.FindObjectsOfType<GuildWarResultPopup>().Single();
        StepUntil(() => result.ResultInfo.text == "Won against Storm Riders: +30 trophies");   // once the other guild's info is in
        Assert.Equal("gw0", account.GetString("LastCheckedGuildWarResultId"));
        var mine = rewards.Contribute.TileList.GetItem<GuildWarContributeRewardListItem>(0, false);
        Assert.Equal("IamStove", mine.NicknameText.text);
        Assert.Equal("29", mine.MagicGem.Desc.text);   // 52 magic gems shared by 120 of 220 points

        Assert.True(EventSystem.Click(rewards.Contribute.RewardButton.gameObject));
        StepUntil(() => UnityEngine.Object.FindObjectsOfType<CommonRewardSimplePopup>().Any());
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void TheGuildWarStatesAreComputedOnTheServerClock()
    {
        var network = MonoBehaviourSingleton<HTTPNetworkManager>.Instance;
        var clockAtLogin = default(DateTime);
        CMDateTime.SetServerTime(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));   // the device's clock, as before any answer
        GameSession.Await(network.Login_AsObservable().Do(_ => clockAtLogin = TimeManager.GetServerNow()));   // the account (and its guild war) applied
        GameSession.Await(network.Latency_AsObservable());
        Assert.InRange((TimeManager.GetServerNow() - clockAtLogin).TotalMinutes, -1, 1);
        Assert.InRange(TimeManager.GetLeftServerTimeTo(GuildWarManager.Instance.GuildWarState.Value.EndAt).TotalDays, 0, 7);
    }

    [Fact]
    public void AnotherGuildsInfoIsRequestedWhenItsPopupOpens()
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("OtherGuildInfoPopup", "{OtherGuildInfoPopup}", new object[] { "g2" });
        var popup = window.GetComponentInChildren<OtherGuildInfoPopup>();
        popup.TabList.SelectTabButton(1, true);   // the members tab, before the guild's members are in
        StepUntil(() => popup.GuildMemberList.Container.GetComponentsInChildren<OtherGuildMemberListItem>().Length == 2);   // Rook and Vex
        popup.TabList.SelectTabButton(0, true);
        StepUntil(() => popup.GuildInfo.GuildNameText.text == "Storm Riders");
        Assert.Equal("Rook", popup.GuildInfo.GuildMasterNickText.text);
        Assert.Equal("We ride the storm", popup.GuildInfo.GuildIntroduceText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void GuildRolesRankTheMasterFirst()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var guild = account.GuildInfo.Value;
        Assert.True(account.IsGuildMaster());
        Assert.Equal("IamStove", guild.GetGuildMasterInfo().Nickname);
        var viceMaster = guild.GetGuildMemberInfo("Lancer");
        Assert.True(viceMaster.IsRoleAuthorityMoreThan(MyEnum.GuildMemberRoleType.ViceMaster));
        Assert.False(viceMaster.IsRoleAuthorityMoreThan(MyEnum.GuildMemberRoleType.Master));
        Assert.False(guild.GetGuildMemberInfo("Mage").IsRoleAuthorityMoreThan(MyEnum.GuildMemberRoleType.ViceMaster));
    }

    [Fact]
    public void GuildWarAutoSelectFillsTheTeamSlotsAndSavesTheTeams()
    {
        var manager = GuildWarManager.Instance;
        var state = manager.GuildWarState.Value;
        manager.GuildWarState.Value = manager.GetGuildWarStateBy(MyEnum.GuildWarStateType.Prepare);   // teams are saved while the war prepares
        try
        {
            MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GuildWarGameReady);
            EngineLoop.Step();
            var panel = MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance;
            Assert.True(panel.SelectedHeroList.CanAdd(29));   // ten teams of three slots, each under its team's SlotContainer
            Assert.False(panel.SelectedHeroList.CanAdd(30));

            Assert.True(EventSystem.Click(panel.AutoSelectHeroButton.gameObject));
            StepUntil(() => panel.SelectedHeroList.SelectedHeroCount.Value == 4);   // one hero of each kind: four of the six
            var teams = panel.SelectedHeroList.GetTeams();
            Assert.Equal(3, teams[0]["Heroes"].Count);
            Assert.Equal(1, teams[1]["Heroes"].Count);

            Assert.True(EventSystem.Click(panel.SaveTeamButton.gameObject));
            EngineLoop.Step();
            var emptySlots = UnityEngine.Object.FindObjectsOfType<MessageWindow>().Last();   // 4 of 30 slots: save anyway?
            Assert.True(EventSystem.Click(emptySlots.ConfirmButton.gameObject));
            StepUntil(() => !panel.gameObject.activeSelf);   // saved: the panel closes under the message
            EngineLoop.Step();
            var saved = UnityEngine.Object.FindObjectsOfType<MessageWindow>().Last();
            Assert.Equal("The team is saved.", saved.MessageText.text);
            Assert.Same(saved.gameObject, MonoBehaviourSingleton<PanelLayerManager>.Instance.GetCurrentPanel());
            Assert.True(EventSystem.Click(saved.ConfirmButton.gameObject));
        }
        finally
        {
            manager.GuildWarState.Value = state;
            if (MonoBehaviourSingleton<GuildWarGameReadyPanel>.Instance.gameObject.activeSelf)
                MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        }
    }

    [Fact]
    public void GuildRankingTabsListThisAndLastWeeksRanks()
    {
        var popup = Popup<GuildRankingPopup>("GuildRankingPopup");
        StepUntil(() => popup.ThisWeekRankingTileList.ItemCount == 3);
        Assert.True(popup.ThisWeekRankingContainer.activeInHierarchy);
        Assert.True(EventSystem.Click(popup.TabList.GetTabButton(1).Button.gameObject));
        StepUntil(() => popup.MyLastWeekGuildRankingListItem.gameObject.activeSelf);
        Assert.False(popup.ThisWeekRankingContainer.activeInHierarchy);
        Assert.Equal("2300", popup.MyLastWeekGuildRankingListItem.PointText.text);   // our guild's row of last week
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();

        // the mark select lists the marks of the picked tab, and confirms the selected one
        JSONNode chosen = null;
        var marks = Popup<GuildMarkIconSelectPopup>("GuildMarkIconSelectPopup", (Action<JSONNode>)(mark => chosen = mark));
        Assert.True(EventSystem.Click(marks.TabList.GetTabButton(1).Button.gameObject));
        Assert.Equal(2, marks.GuildMarkIconTileList.ItemCount);
        Assert.True(EventSystem.Click(marks.GuildMarkIconTileList.GetComponentInChildren<GuildMarkIconListItem>().Button.gameObject));
        Assert.True(EventSystem.Click(marks.ConfirmButton.gameObject));
        Assert.Equal("Mark4", chosen["Index"].Value);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }
}
