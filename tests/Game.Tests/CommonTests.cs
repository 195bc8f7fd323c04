using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameSession;

// Chat, guides, rewards and common popups, notifications, ads, resources, lists and tabs.
[Collection("game")]
public class CommonTests
{
    public CommonTests(GameSession session) { }

    static DialogManager Dialogs { get { return MonoBehaviourSingleton<DialogManager>.Instance; } }

    static void Pump(int frames = 200)
    {
        for (int i = 0; i < frames; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(1); }
    }

    [Fact]
    public void LobbyChatIconShowsANewChatForAWhile()
    {
        var icon = Object.Instantiate(Resources.Load<GameObject>("LobbyChatIcon")).GetComponent<LobbyChatIcon>();
        EngineLoop.Step();
        MonoBehaviourSingleton<ChatManager>.Instance.OnReceiveChat(MyEnum.ChatTabType.Public,
            JSON.Parse("{\"ChatType\":\"Talk\",\"Nickname\":\"Ann\",\"Msg\":\"a message longer than twenty letters\"}"), true);
        Assert.Equal(1, icon.SimpleChatInfo.transform.childCount);
        EngineLoop.Advance(6f);
        Assert.Equal(0, icon.SimpleChatInfo.transform.childCount);

        // a chat that comes while another shows keeps its own five seconds
        MonoBehaviourSingleton<ChatManager>.Instance.OnReceiveChat(MyEnum.ChatTabType.Public, JSON.Parse("{\"ChatType\":\"Talk\",\"Nickname\":\"Ann\",\"Msg\":\"hi\"}"), true);
        EngineLoop.Advance(3f);
        MonoBehaviourSingleton<ChatManager>.Instance.OnReceiveChat(MyEnum.ChatTabType.Public, JSON.Parse("{\"ChatType\":\"Talk\",\"Nickname\":\"Bob\",\"Msg\":\"hello\"}"), true);
        EngineLoop.Advance(3f);
        Assert.Equal(1, icon.SimpleChatInfo.transform.childCount);
    }

    [Fact]
    public void ChatOpensOnThePublicTabWhenNoTabIsGiven()
    {
        var chat = Popup<ChatPopup>("ChatPopup", (object)null);
        Assert.False(chat.PublicTabButton.interactable);
        Assert.True(EventSystem.Click(chat.GuildTabButton.gameObject));   // the account has a guild
        Assert.False(chat.GuildTabButton.interactable);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void TheEpisodeGuideLeadsFromAStageToTheBattleStartOnce()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var guides = MonoBehaviourSingleton<GuideManager>.Instance;
        var panels = MonoBehaviourSingleton<PanelLayerManager>.Instance;
        System.Func<string> guideText = () => Dialogs.GetComponentsInChildren<GuideFocusButtonPanel>().Select(g => g.text.text).SingleOrDefault();
        account.DeleteKey("GuideFinished_EpisodeGuide");
        try
        {
            panels.ShowPanel(MyEnum.PanelType.EpisodeSelect);
            EngineLoop.Step();
            var first = Object.FindObjectsOfType<EpisodeListItem>().Single(i => i.gameObject.activeInHierarchy && i.EpisodeNameText.text == "The Lost Forest");
            Assert.True(EventSystem.Click(first.UnlockOrEnterCostButtonAttacher.Get<CostButton>().gameObject));   // EpisodePanel raises EpisodePanelInited
            Pump(5);
            Assert.Equal("Pick a stage of the episode.", guideText());
            Assert.True(guides.IsButtonFocused());

            var stage = Object.FindObjectsOfType<GameListItem>().First(i => i.gameObject.activeInHierarchy);
            Assert.True(EventSystem.Click(stage.StartButton.gameObject));   // the focused button ends the step
            Pump(5);
            Assert.Equal("Start the battle with your team.", guideText());
            Assert.True(EventSystem.Click(MonoBehaviourSingleton<GameReadyPanel>.Instance.GameStartButton_.gameObject));
            Pump(5);
            Assert.Null(guideText());
            Assert.False(guides.IsButtonFocused());
            Assert.True(account.GetBool("GuideFinished_EpisodeGuide"));

            guides.CheckAndStartMainGuide("EpisodePanelInited");   // a finished guide does not start again
            Pump(5);
            Assert.Null(guideText());
        }
        finally
        {
            account.DeleteKey("GuideFinished_EpisodeGuide");
            panels.HideAllPopupWindows();
            for (int i = 0; i < 3; i++) panels.HideCurrentPanel();
        }
    }

    [Fact]
    public void GuidesPointAtAButtonAndTheShortCutOpensItsPanel()
    {
        var path = ResourceManager.GetGuidePrefabPath(MyEnum.GuidePrefabType.FocusBtn);
        var guide = Object.Instantiate((GameObject)MonoBehaviourSingleton<ResourceManager>.Instance.Load(path)).GetComponent<GuideFocusButtonPanel>();
        var target = new GameObject("Target").AddComponent<RectTransform>();
        guide.SetFinger(target.gameObject, false);
        guide.Init("Press here", 0f, 0f, null, 0);
        EngineLoop.Step(); EngineLoop.Step(); EngineLoop.Step();
        Assert.True(guide.finger.activeSelf);
        Assert.Equal("Press here", guide.text.text);
        Object.Destroy(target.gameObject);
        EngineLoop.Step(); EngineLoop.Step();
        Assert.True(guide == null);

        var shortCut = Popup<GuideShortCut>("GuideShortCut", JSON.Parse("{\"QuickMenuIndex\":\"Episode\"}"));
        EventSystem.Click(shortCut.ShortCutButton.gameObject);
        EngineLoop.Step();
        Assert.True(shortCut == null);
        Assert.Contains(Object.FindObjectsOfType<EpisodePanel>(), p => p.gameObject.activeInHierarchy);
    }

    [Fact]
    public void RewardPopupListsTheRewardsAndMaintenanceRefreshCloses()
    {
        var rewards = new List<JSONNode> { JSON.Parse("{\"Type\":\"Gold\",\"Index\":\"Gold\",\"Count\":500}") };
        var popup = Popup<CommonRewardSimplePopup>("CommonRewardSimplePopup", rewards, "You got", "Test");
        var shown = popup.ContainerList.GetComponentsInChildren<CommonRewardSimple>();
        Assert.Single(shown);
        Assert.Equal("x500", shown[0].Count.text);
        Assert.Equal("You got", popup.Message.text);

        var info = JSON.Parse("{\"Time\":\"2024-05-01T00:00:00\",\"Customs\":{\"Maintenance_English_Title\":\"Maintenance\",\"MaintenanceKorean_To\":\"2024-05-01T02:00:00\"}}");
        var maintenance = Popup<WorldMaintenancePopup>("WorldMaintenancePopup", info, null);
        Assert.Equal("Maintenance", maintenance.Title.text);
        Assert.Equal("2024-05-01 00:00:00", maintenance.ServerTime.text);
        EventSystem.Click(maintenance.RefreshButton.gameObject);
        Pump();
        Assert.True(maintenance == null);
    }

    // The navigation menu as the lobby opens it, under the panel layer.
    static TooltipNavigationMenu OpenNavigationMenu()
    {
        var menu = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/TooltipNavigationMenu"),
            MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<TooltipNavigationMenu>();
        EngineLoop.Step();
        return menu;
    }

    [Fact]
    public void GameOptionsTurnPushOnAndTheNotificationSettingsThenScheduleAnAlert()
    {
        var menu = OpenNavigationMenu();
        Assert.True(EventSystem.Click(menu.GameOptionButton.gameObject));
        EngineLoop.Step();
        var options = Dialogs.GetPopupWindow("GameOptionPopup").GetComponentInChildren<GameOptionPopup>();
        LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.Jungle, false);
        LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.TimeReward, false);
        if (!options.PushOnButton.gameObject.activeSelf) EventSystem.Click(options.PushOffButton.gameObject);
        if (!options.PushNightOffButton.gameObject.activeSelf) EventSystem.Click(options.PushNightOnButton.gameObject);

        EventSystem.Click(options.LocalNotificationSettingButton.gameObject);
        EngineLoop.Step();
        var popup = Dialogs.GetPopupWindow("LocalNotificationSettingPopup").GetComponentInChildren<LocalNotificationSettingPopup>();
        EventSystem.Click(popup.TimeRewardOnButton.gameObject);
        Assert.True(LocalNotificationSettingPopup.GetBool(MyEnum.LocalNotificationType.TimeReward));
        Assert.True(popup.TimeRewardOffButton.gameObject.activeSelf);
        MonoBehaviourSingleton<UTNotificationsManager>.Instance.RefreshAllNotifications();
        Assert.Empty(UTNotifications.Manager.Instance.ScheduledNotifications);   // push is off

        EventSystem.Click(options.PushOnButton.gameObject);
        Assert.True(options.PushOffButton.gameObject.activeSelf);
        Assert.Contains(UTNotifications.Manager.Instance.ScheduledNotifications, n => n.notificationProfile == "timereward_profile");
        Object.Destroy(menu.gameObject);
        Dialogs.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void AnIdleJungleTeamDoesNotStopTheNotifications()
    {
        // with jungle alerts on, the account's idle jungle team (no EndAt) schedules nothing; the alerts after it are still scheduled
        var notifications = MonoBehaviourSingleton<UTNotificationsManager>.Instance;
        bool jungle = LocalNotificationSettingPopup.GetBool(MyEnum.LocalNotificationType.Jungle), timeReward = LocalNotificationSettingPopup.GetBool(MyEnum.LocalNotificationType.TimeReward);
        LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.Jungle, true);
        LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.TimeReward, true);
        try { notifications.RefreshAllNotifications(); }
        finally
        {
            LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.Jungle, jungle);
            LocalNotificationSettingPopup.SetBool(MyEnum.LocalNotificationType.TimeReward, timeReward);
        }
        Assert.DoesNotContain(notifications.LastPostedSchedules, schedule => schedule["Type"].Value == "Jungle");
        Assert.Contains(notifications.LastPostedSchedules, schedule => schedule["Type"].Value == "TimeReward");
    }

    [Fact]
    public void UserLevelRewardsListTheLevelsAndMarkThoseReceived()
    {
        var usedLevel = MonoBehaviourSingleton<MyAccountInfo>.Instance.UsedLevel;
        int was = usedLevel.Value;
        usedLevel.Value = 5;   // the rewards up to level 5 were received
        var menu = OpenNavigationMenu();
        Assert.True(EventSystem.Click(menu.UserLevelRewardButton.gameObject));
        EngineLoop.Step();
        var popup = Dialogs.GetPopupWindow("UserLevelRewardListPopup").GetComponentInChildren<UserLevelRewardListPopup>();
        var items = popup.Content.GetComponentsInChildren<UserLevelRewardListItem>(true);
        Assert.Equal(TableUtils.Tables.UserLevelInfo.GetTable().Count, items.Length);
        Assert.Equal("Lv.5", items[4].LevelText.text);
        Assert.True(items[4].ReceivedText.gameObject.activeSelf);
        Assert.False(items[5].ReceivedText.gameObject.activeSelf);
        usedLevel.Value = was;
        Object.Destroy(menu.gameObject);
        Dialogs.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void TheWorldMapsSpecialQuestButtonShowsTheQuestInProgressAndItsReward()
    {
        var worldMap = MonoBehaviourSingleton<WorldMapPanel>.Instance;   // the scene's world map, in focus, shows the special quest in progress
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowScenePanel(worldMap.gameObject);
        var info = worldMap.SpecialQuestInfoInWorldMap_;
        Assert.True(EventSystem.Click(info.ShowSpecialQuestPopupButton.gameObject));
        EngineLoop.Step();
        var popup = Dialogs.GetPopupWindow("SpecialQuestPopup").GetComponentInChildren<SpecialQuestPopup>();
        Assert.Equal("Clear 5 campaign stages", popup.QuestName.text);   // 1_1 was rewarded: 1_2 is in progress
        Assert.Equal("2/3", popup.ProgressText.text);
        Assert.Equal("1000", popup.RewardIcon.Count.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(worldMap.gameObject);
        Dialogs.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void TheRankingsFriendsTabsListEachFriendWithTheirRank()
    {
        Await(MonoBehaviourSingleton<MyFriendsInfo>.Instance.Friend_AsObservable());
        var skirmish = Popup<SkirmishRankingListPopup>("SkirmishRankingListPopup");
        StepUntil(() => skirmish.RankingList.ItemCount == 3);   // the top ranks first
        Assert.True(EventSystem.Click(skirmish.TabList.GetTabButton(1).Button.gameObject));
        StepUntil(() => skirmish.RankingList.ItemCount == 2);   // /friend/info/Lancer and /Mage/arenafootage
        Assert.Equal(new[] { "Lancer Rank 52", "Mage Rank 210" }, skirmish.GetComponentsInChildren<SkirmishRankingListItem>()
            .Take(2).Select(i => i.NameText.text + " " + i.RankText.text).OrderBy(t => t));
        var tower = Popup<MagicTowerRankingListPopup>("MagicTowerRankingListPopup");
        StepUntil(() => tower.MagicTowerRankingList.ItemCount == 2);
        Assert.True(EventSystem.Click(tower.TabList.GetTabButton(1).Button.gameObject));
        StepUntil(() => tower.MagicTowerRankingList.ItemCount == 2);   // ordered by rank
        Assert.Equal(new[] { "Lancer", "Mage" }, tower.GetComponentsInChildren<MagicTowerRankingListItem>().Take(2).Select(i => i.NameText.text));
        Assert.True(MonoBehaviourSingleton<MyFriendsInfo>.Instance.IsMyFriend("Mage"));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }

    [Fact]
    public void MasterInfoFriendRequestsAnswerTheListsAfterTheChange()
    {
        var friends = MonoBehaviourSingleton<MyFriendsInfo>.Instance;
        Await(friends.Friend_AsObservable());
        System.Action<ExtendButton, System.Func<bool>> press = (button, after) => { StepUntil(() => button.gameObject.activeSelf); Assert.True(EventSystem.Click(button.gameObject)); StepUntil(after); };
        var rogue = Popup<MasterInfoPopup>("MasterInfoPopup", "Rogue");
        press(rogue.CancelRequestFriend, () => rogue.RequestFriend.gameObject.activeSelf);   // /friend/request/cancel
        press(rogue.RequestFriend, () => rogue.CancelRequestFriend.gameObject.activeSelf);
        var bard = Popup<MasterInfoPopup>("MasterInfoPopup", "Bard");
        press(bard.AcceptFriend, () => bard.RemoveFriend.gameObject.activeSelf);
        Assert.True(friends.IsMyFriend("Lancer") && !friends.IsInAcceptableFriends("Bard"));
        Await(friends.Friend_AsObservable());
        bard = Popup<MasterInfoPopup>("MasterInfoPopup", "Bard");
        press(bard.RejectFriend, () => !bard.AcceptFriend.gameObject.activeSelf && bard.RequestFriend.gameObject.activeSelf);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        Await(friends.Friend_AsObservable());
    }

    [Fact]
    public void UnlockingTheNextTeamSkillOpensIt()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var panel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/AccountTeamSkill")).GetComponent<AccountTeamSkill>();
        EngineLoop.Step();
        var healingLight = panel.GetComponentsInChildren<TeamSkillIcon>().Last();   // Team4 opens at level 40: level 32 buys it
        Assert.True(healingLight.LockObject.activeSelf);
        Assert.True(EventSystem.Click(panel.UnlockTeamSkillCostButton.gameObject));
        EngineLoop.Step();
        Assert.True(EventSystem.Click(Dialogs.GetPopupWindow("CostConfirmPopup").GetComponentInChildren<CostButton>().gameObject));
        StepUntil(() => !panel.UnlockTeamSkillCostButton.gameObject.activeSelf);
        Assert.False(healingLight.LockObject.activeSelf);
        Assert.Equal(4, account.UnlockedTeamSkillSequence.Value);
        account.UnlockedTeamSkillSequence.Value = 2;
        Object.Destroy(panel.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void RaidInvitesFromChatSayWhyTheyCannotBeSent()
    {
        var raid = RaidManager.Instance;
        raid.RaidPartyData.Value = (JSONClass)JSON.Parse("{\"Members\":[{\"Nickname\":\"Lancer\",\"HostNickname\":\"Lancer\"},{\"Nickname\":\"IamStove\",\"HostNickname\":\"Lancer\"}]}");
        System.Func<string> invite = () =>
        {
            Assert.True(EventSystem.Click(Popup<ChatClickPopup>("ChatClickPopup", "Mage", false).RaidInviteButton.gameObject));
            return Object.FindObjectsOfType<MessageWindow>().Last().MessageText.text;
        };
        Assert.Equal("Only the raid party's host can invite.", invite());
        raid.RaidPartyData.Value = (JSONClass)JSON.Parse("{\"Members\":[{\"Nickname\":\"IamStove\",\"HostNickname\":\"IamStove\"}]}");
        raid.AddRaidPartyInvite(MyEnum.RaidPartyInviteType.Request, "Mage");
        Assert.Equal("You already invited Mage 0 minutes ago.", invite());
        raid.ClearRaidPartyInvite();
        raid.ClearRaidPartyData();
        Dialogs.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void AdsAnswerNoFill()
    {
        var ad = new DraraVo.Interstitial.Interstitial("spot");
        DraraVo.Common.ErrorResult failed = null;
        ad.OnInterstitialReceiveFailed += (s, e) => failed = e;
        ad.showInterstitialAd();
        EngineLoop.Step(); EngineLoop.Step();
        Assert.NotNull(failed);
        Assert.Equal("no fill", failed.errorMessage);
    }

    [Fact]
    public void ResourcesLoadOnceAndPoolsReuse()
    {
        var resources = MonoBehaviourSingleton<ResourceManager>.Instance;
        var sprite = resources.LoadSprite(ResourceManager.GetCurrencyIconPath("gold"));
        Assert.NotNull(sprite);
        Assert.Same(sprite, resources.LoadSprite(ResourceManager.GetCurrencyIconPath("gold")));
        resources.Load(ResourceManager.GetCurrencyIconPath("castlestamina"));   // first loaded as a plain asset, as the loading queue does
        Assert.Null(resources.LoadSprite(ResourceManager.GetCurrencyIconPath("castlestamina")));   // no sprite, and no failure

        var pool = new CommonPoolManager();
        var prefab = new GameObject("Item");
        var first = pool.GetOrInstantiate(prefab);
        pool.Release(first);
        Assert.Same(first, pool.GetOrInstantiate(prefab));
    }

    [Fact]
    public void BackClosesTheTopPopup()
    {
        var popup = Popup<LocalNotificationSettingPopup>("LocalNotificationSettingPopup");
        Assert.True(MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel());
        EngineLoop.Step();
        Assert.True(popup == null);
    }
}
