using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static GameSession;

// Episodes, skirmish, challenge quests and newbie quests, opened as a player does, on the server stand-in's data.
[Collection("game")]
public class EpisodeSkirmishQuestTests
{
    readonly GameSession session;
    public EpisodeSkirmishQuestTests(GameSession session) { this.session = session; }

    static MyAccountInfo Account { get { return MonoBehaviourSingleton<MyAccountInfo>.Instance; } }

    // Steps frames until the condition holds (the HTTP answer comes in real time).
    static void Click(Component button)
    {
        Assert.True(EventSystem.Click(button.gameObject));
        EngineLoop.Step();
    }

    // Episode1 Normal's 12 points with none used, as the login answer holds (a test before may have received its reward).
    static void EpisodePointsAsAtLogin()
    {
        EpisodeManager.UpdateEpisodes(JSON.Parse("[{\"Index\":\"Episode1\",\"Difficulty\":\"Normal\",\"Step\":3,\"EpisodePoint\":12,\"UsedEpisodePoint\":0}]").AsArray);
    }

    static EpisodeListItem ListedEpisode(string name)
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.EpisodeSelect);
        EngineLoop.Step();
        return Object.FindObjectsOfType<EpisodeListItem>().Single(i => i.gameObject.activeInHierarchy && i.EpisodeNameText.text == name);
    }

    static T Shown<T>() where T : Component
    {
        T shown = null;
        StepUntil(() => (shown = Object.FindObjectsOfType<T>().FirstOrDefault(p => p.gameObject.activeInHierarchy)) != null);
        return shown;
    }

    [Fact]
    public void EpisodeSelectUnlocksAnEpisodeWhoseConditionsAreMetForItsCost()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.EpisodeSelect);
        EngineLoop.Step();
        var items = Object.FindObjectsOfType<EpisodeListItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
        var second = items.Single(i => i.EpisodeNameText.text == "The Sunken Keep");
        var costButton = second.UnlockOrEnterCostButtonAttacher.Get<CostButton>();
        Assert.Equal("100", costButton.CostText.text);
        Assert.True(costButton.interactable);
        Assert.False(items.Single(i => i.EpisodeNameText.text == "The Ash Peaks").UnlockOrEnterCostButtonAttacher.Get<CostButton>().interactable);

        Click(costButton);
        var popup = Object.FindObjectsOfType<EpisodeUnlockConfirmPopup>().Single();
        Assert.Equal("The Sunken Keep", popup.EpisodeNameText.text);
        Click(popup.ConfirmCostButtonAttacher.Get<CostButton>());
        StepUntil(() => EpisodeManager.IsEpisodeUnlocked("Episode2") && MonoBehaviourSingleton<EpisodePanel>.Instance.gameObject.activeInHierarchy);
        Assert.Equal("Episode2", MonoBehaviourSingleton<EpisodePanel>.Instance.EpisodeIndex);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    [Fact]
    public void EpisodePanelShowsThePointsAndReceivesTheReward()
    {
        EpisodePointsAsAtLogin();
        var first = ListedEpisode("The Lost Forest");
        Click(first.UnlockOrEnterCostButtonAttacher.Get<CostButton>());   // unlocked: enters
        var panel = MonoBehaviourSingleton<EpisodePanel>.Instance;
        Assert.Equal("The Lost Forest", panel.EpisodeNameText.text);
        var status = panel.EpisodeRewardsStatus;
        Assert.Equal("12/10", status.CanReceiveText.text);
        Assert.True(status.ReceiveRewardsButton.gameObject.activeSelf);

        Click(status.ReceiveRewardsButton);   // wired in the prefab to OnClickReceiveRewards
        StepUntil(() => EpisodeManager.GetEpisodeData("Episode1", "Normal")["UsedEpisodePoint"].AsInt == 10);
        Assert.Contains(Object.FindObjectsOfType<CommonRewardSimplePopup>(), p => p.gameObject.activeInHierarchy);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();

        // the next reward is not yet reached: its gauge's frame shows, the status stays, the list opens
        Assert.True(status.gameObject.activeInHierarchy && status.CannotReceiveStatus.gameObject.activeInHierarchy);
        Assert.Equal("12/20", status.CannotReceiveText.text);
        Click(status.DisplayRewardsButton);
        var list = Object.FindObjectsOfType<EpisodeRewardsListPopup>().Single(p => p.gameObject.activeInHierarchy);
        Assert.Equal(new[] { "20", "10" }, list.Content.GetComponentsInChildren<CampaignRewardsListItem>().Select(i => i.RequirePointText.text));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    // The list's own point status (its prefab loaded by the item's attacher): received from the list, then the rewards listed.
    [Fact]
    public void EpisodeListShowsThePointsAndReceivesTheReward()
    {
        EpisodePointsAsAtLogin();
        var status = ListedEpisode("The Lost Forest").EpisodeRewardsStatusAttacher.Get<EpisodeRewardsStatus>();
        Assert.Equal("12/10", status.CanReceiveText.text);
        Click(status.ReceiveRewardsButton);
        StepUntil(() => status.CannotReceiveText.text == "12/20");
        Assert.True(status.CannotReceiveStatus.gameObject.activeInHierarchy);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        Click(status.DisplayRewardsButton);
        Assert.Equal("20", Shown<EpisodeRewardsListPopup>().Content.GetComponentInChildren<CampaignRewardsListItem>().RequirePointText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();

        // every reward received: the list marks them all
        EpisodeManager.UpdateEpisodes(JSON.Parse("[{\"Index\":\"Episode1\",\"Difficulty\":\"Normal\",\"Step\":3,\"EpisodePoint\":20,\"UsedEpisodePoint\":20}]").AsArray);
        StepUntil(() => status.CannotReceiveText.text == "20/20");
        Click(status.DisplayRewardsButton);
        Assert.Equal(new[] { true, true }, Shown<EpisodeRewardsListPopup>().Content.GetComponentsInChildren<CampaignRewardsListItem>().Select(i => i.ReceivedMark.activeSelf));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    // Clear tickets from the background play start: the completion shows the count cleared and the experience gained.
    [Fact]
    public void ClearTicketsShowTheCountClearedAndTheExperienceGained()
    {
        var popup = Popup<BackgroundPlayStartPopup>("BackgroundPlayStartPopup", MyEnum.GAME_MODE.Campaign, "Pve1", "Stage 1-2", JSON.Parse("{\"Difficulty\":\"Normal\",\"Act\":1,\"Step\":2}"), JSON.Parse("[{\"Id\":\"h5\",\"Position\":1}]").AsArray, default(LoadScene.LastSceneData));
        Click(popup.ClearTicketButton);
        var complete = Shown<BackgroundPlayCompletePopup>();
        Assert.Equal("Cleared 5 times with clear tickets", complete.PlayCountAndTime.text);
        Assert.Equal("+3.75%", complete.ExpText.text);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    // Started from the continuous popup's background play tab, stopped on the episode panel: the completion, then the rewards.
    [Fact]
    public void StoppingAnEpisodesBackgroundPlayShowsTheCompletionThenTheRewards()
    {
        Click(ListedEpisode("The Lost Forest").UnlockOrEnterCostButtonAttacher.Get<CostButton>());
        var game = JSON.Parse("{\"Index\":\"Episode1\",\"Difficulty\":\"Normal\",\"Step\":1}");
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady);
        MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Episode, default(LoadScene.LastSceneData), game);
        var popup = Popup<ContinuousBackgroundPopup>("ContinuousBackgroundPopup", new object[] { null, false }, new object[] { MyEnum.GAME_MODE.Episode, "Pve1", "Stage 1", game, JSON.Parse("[{\"Id\":\"h5\",\"Position\":1}]").AsArray, default(LoadScene.LastSceneData) });
        Assert.False(popup.BackgroundPlayStartPanel_.gameObject.activeSelf);   // one tab's panel at a time
        Click(popup.TabList_.GetTabButton(1).Button);
        Assert.False(popup.ContinuousGameConditionPanel_.gameObject.activeSelf);
        Click(popup.BackgroundPlayStartPanel_.StartButton);
        var state = MonoBehaviourSingleton<EpisodePanel>.Instance.BackgroundPlayStatePanelAttacher;
        StepUntil(() => state.gameObject.activeInHierarchy);

        Click(state.Get<BackgroundPlayStatePanel>().StopButton);
        Click(Object.FindObjectsOfType<MessageWindow>().Last().ConfirmButton);
        var complete = Shown<BackgroundPlayCompletePopup>();
        Assert.Equal("Played 3 times in 3m 0s", complete.PlayCountAndTime.text);
        Assert.Equal("+5.00%", complete.ExpText.text);
        Assert.False(state.gameObject.activeInHierarchy);   // the play has ended
        Click(complete.ShowRewardButton);
        Assert.Equal("160", Shown<BackgroundPlayRewardPopup>().ExpText.text);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    [Fact]
    public void ChallengeQuestChapterListsTheQuestsAndReceivesAReward()
    {
        // The panel shows the pack with its chapter rewards (each icon with its "Completed" mark); the pack's button opens the chapter.
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.ChallengeQuest);
        EngineLoop.Step();
        var pack = MonoBehaviourSingleton<ChallengeQuestPanel>.Instance.GetComponentsInChildren<ChallengeQuestPackItem>().Single();
        Assert.Equal("0/2", pack.SequenceProgressText.text);
        Assert.False(pack.RewardContainer.GetChild(0).Find("Completed").gameObject.activeSelf);
        Click(pack.Button);
        var window = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("ChallengeQuestChapterPopup");
        var quests = window.GetComponentsInChildren<ChallengeQuestItem>().Where(i => i.gameObject.activeInHierarchy).ToList();
        Assert.Equal(2, quests.Count);
        Assert.True(quests[0].ReceiveRewardButton.gameObject.activeSelf);   // CQ1 is done, not yet rewarded
        Assert.False(quests[1].ReceiveRewardButton.gameObject.activeSelf);

        Click(quests[0].ReceiveRewardButton);
        StepUntil(() => Account.ChallengeQuestDatas.GetQuestData("CQ1").IsRewarded);
        Assert.Contains(Object.FindObjectsOfType<CommonRewardSimplePopup>(), p => p.gameObject.activeInHierarchy);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    [Fact]
    public void SkirmishAddCountBuysANewSetOfTries()
    {
        // The skirmish panel as the lobby scene holds it, under the panel layer.
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/SkirmishPanel"), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowScenePanel(go);   // the panel loads the skirmish once the panel layer shows it
        var panel = go.GetComponent<SkirmishPanel>();
        StepUntil(() => panel.AddCountButton.gameObject.activeSelf && panel.OpponentInfo_[0].gameObject.activeSelf);   // all five tries are used
        Assert.Contains("120", panel.MyRankText.text);
        Assert.Equal(0, Account.SkirmishInfo.Value["DailyResetCount"].AsInt);
        Assert.Equal(5, panel.DefenceHeroIcon.Length);
        Assert.Equal(2, panel.DefenceHeroIcon.Count(i => i.gameObject.activeSelf));

        // an opponent's attack button with no try left offers to add tries; the history button lists the battles
        Click(panel.OpponentInfo_[0].transform.Find("AttackButton").GetComponent<UnityEngine.UI.ExtendButton>());
        Assert.Contains(Object.FindObjectsOfType<MessageWindow>(), m => m.gameObject.activeInHierarchy);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        Click(go.transform.Find("HistoryButton").GetComponent<UnityEngine.UI.ExtendButton>());
        Assert.Equal("Rogue", Object.FindObjectsOfType<SkirmishHistoryListPopup>().Single().GetComponentInChildren<SkirmishHistoryListItem>().Nickname.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        Click(panel.RankInfo.ShowRaningButton);   // the ranking's first tab requests the ranks
        var ranking = Object.FindObjectsOfType<SkirmishRankingListPopup>().Single();
        StepUntil(() => ranking.RankingList.ItemCount == 3);
        Assert.Equal("Sage", ranking.RankingList.GetComponentInChildren<SkirmishRankingListItem>().NameText.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();

        Click(panel.AddCountButton);
        EngineLoop.Step();
        var confirm = Object.FindObjectsOfType<CostConfirmPopup>().Single(p => p.gameObject.activeInHierarchy);
        Assert.Equal("50", confirm.ConfirmCostButtonAttacher.Get<CostButton>().CostText.text);
        Click(confirm.ConfirmCostButtonAttacher.Get<CostButton>());
        StepUntil(() => Account.SkirmishInfo.Value["DailyResetCount"].AsInt == 1);
        Assert.Equal(0, Account.SkirmishInfo.Value["DailyTryCount"].AsInt);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(go);
        Object.Destroy(go);
        EngineLoop.Step();
    }

    // Tries bought, an opponent attacked: the battle's win shows the ranks gained when the skirmish screen is back.
    [Fact]
    public void ASkirmishWinShowsTheRanksGained()
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/SkirmishPanel"), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowScenePanel(go);
        var panel = go.GetComponent<SkirmishPanel>();
        StepUntil(() => panel.AddCountButton.gameObject.activeSelf && panel.OpponentInfo_[0].gameObject.activeSelf);
        Click(panel.AddCountButton);
        Click(Object.FindObjectsOfType<CostConfirmPopup>().Single(p => p.gameObject.activeInHierarchy).ConfirmCostButtonAttacher.Get<CostButton>());
        StepUntil(() => Account.SkirmishInfo.Value["DailyResetCount"].AsInt == 1);
        // at once, on the reset's answer (the document's /skirmish answer that follows has all tries used again)
        Assert.True(EventSystem.Click(panel.OpponentInfo_[0].transform.Find("AttackButton").gameObject));
        var ready = MonoBehaviourSingleton<GameReadyPanel>.Instance;
        Assert.Equal(MyEnum.GAME_MODE.Skirmish, ready.GameMode);
        EngineLoop.Step();
        Click(ready.GetComponentsInChildren<GameReadyHeroIcon>().First().Button);
        Click(ready.GameStartButton_);
        StepUntil(() => Battle_Panel_Result.IsCreated() && Battle_Panel_Result.Instance.isActiveAndEnabled);
        Click(Battle_Panel_Result.Instance._exitButton);
        var win = Object.FindObjectsOfType<SkirmishWinPopup>().Single(p => p.gameObject.activeInHierarchy);
        Assert.Equal("Rank 110", win.CurrentRank.text);
        Assert.Equal("10", win.Change.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideTopOrAllSpecificPanels(go);
        Object.Destroy(go);
        EngineLoop.Step();
    }

    [Fact]
    public void SkirmishWeeklyRankingRewardsListTheFixedRanksThenTheTopPercents()
    {
        var go = MonoBehaviourSingleton<SkirmishPanel>.Instance.gameObject;   // the panel the scene holds (a late answer may have placed it already)
        EngineLoop.Step();
        Click(go.GetComponent<SkirmishPanel>().RankInfo.ShowWeeklyRankingRewardButton);
        var popup = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("RankingRewardListPopup").GetComponentInChildren<RankingRewardListPopup>();
        var items = popup.Content.GetComponentsInChildren<RankingRewardListItem>();
        Assert.Equal(new[] { "300", "200", "100", "50", "10000" }, items.Select(item => item.RT_RewardPanel.GetComponentInChildren<PropertyIcon>().Count.text).ToArray());
        Assert.EndsWith("1", items[0].RankText.text);
        Object.Destroy(go);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void Newbie2QuestPanelReceivesAllRewards()
    {
        Account.SetString("Newbie2QuestState", "Ready");   // as on a device that never started it
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.Newbie2Quest);
        EngineLoop.Step();
        var panel = MonoBehaviourSingleton<Newbie2QuestPanel>.Instance;
        Assert.Equal("0/2", panel.CompleteRewardContainer.ProgressText.text);
        Assert.True(panel.AllRewardButton.interactable);

        Click(panel.AllRewardButton);
        StepUntil(() => Account.QuestInfo.Value["Newbie2"].Childs.First(q => q["Index"].Value == "N2Q1")["Rewarded"].AsBool);
        Click(panel.StartPanelContainer.StartButton);
        Assert.False(panel.StartPanelContainer.Container.activeSelf);
        int messages = Object.FindObjectsOfType<MessageWindow>().Length;
        Click(panel.TabList.GetTabButton(1).Button);   // day 2 is not open yet: its tab is locked
        Assert.True(((TabButtonNewbieQuest)panel.TabList.GetTabButton(1)).LockContainer.activeSelf);
        Assert.Equal(messages + 1, Object.FindObjectsOfType<MessageWindow>().Length);
        Assert.Equal(new[] { "Quest 2", "Quest 1" }, panel.Newbie2QuestInfoButtonContainer.GetComponentsInChildren<QuestInfoButton>().Select(b => b.NameText.text));
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideCurrentPanel();
    }

    [Fact]
    public void EpisodeUnlockAndPlayRules()
    {
        // Episode1 Normal is cleared (step 3 of 3): Elite opens, Episode2 (needs Episode1 Normal 3) is unlockable.
        Assert.True(EpisodeManager.IsEpisodeCleared("Episode1", MyEnum.EpisodeDifficultyType.Normal));
        Assert.True(EpisodeManager.IsEpisodeDifficultyUnlocked("Episode1", MyEnum.EpisodeDifficultyType.Elite));
        Assert.True(EpisodeManager.IsEpisodeStepPlayable("Episode1", "Elite", 1));
        Assert.False(EpisodeManager.IsEpisodeStepPlayable("Episode1", "Elite", 2));
        Assert.True(EpisodeManager.IsUnlockableEpisodeByEpisode("Episode2"));
        Assert.True(EpisodeManager.IsUnlockableEpisodeByCampaign("Episode2"));
        // Episode3 needs Hard campaign 9-5 and Episode2 Normal 3: neither is met.
        Assert.False(EpisodeManager.IsUnlockableEpisodeByCampaign("Episode3"));
        Assert.False(EpisodeManager.IsUnlockableEpisodeByEpisode("Episode3"));
        // Point rewards: 12 points with none used gives the 10-point reward; once used, the 20-point one is next and not yet receivable.
        bool canReceive; int last;
        Assert.Equal(10, EpisodeRewardsStatus.GetNextRewardsInfo("Episode1_Normal", 12, 0, out canReceive, out last)["RequirePoint"].AsInt);
        Assert.True(canReceive);
        Assert.Equal(20, EpisodeRewardsStatus.GetNextRewardsInfo("Episode1_Normal", 12, 10, out canReceive, out last)["RequirePoint"].AsInt);
        Assert.False(canReceive);
        Assert.Equal(10, last);
    }

    [Fact]
    public void QuestRewardChecks()
    {
        // A quest's reward can be received once its count is reached, and only once.
        var table = JSONManager.GetSJObject("Newbie2QuestInfo");
        Assert.True(Util.CanReceiveQuestReward(SimpleJSON.JSON.Parse("{\"Index\":\"N2Q1\",\"CurrentCount\":1,\"Rewarded\":false}"), table));
        Assert.False(Util.CanReceiveQuestReward(SimpleJSON.JSON.Parse("{\"Index\":\"N2Q1\",\"CurrentCount\":0,\"Rewarded\":false}"), table));
        Assert.False(Util.CanReceiveQuestReward(SimpleJSON.JSON.Parse("{\"Index\":\"N2Q1\",\"CurrentCount\":1,\"Rewarded\":true}"), table));
        Assert.True(new ChallengeQuestData(SimpleJSON.JSON.Parse("{\"Id\":\"x\",\"Index\":\"CQ2\",\"CurrentCount\":1}")).IsRewardEnabled);
        Assert.False(new ChallengeQuestData(SimpleJSON.JSON.Parse("{\"Id\":\"x\",\"Index\":\"CQ2\",\"CurrentCount\":1,\"Rewarded\":true}")).IsRewardEnabled);
        Assert.False(new ChallengeQuestData(SimpleJSON.JSON.Parse("{\"Id\":\"x\",\"Index\":\"NoSuchQuest\",\"CurrentCount\":9}")).IsRewardEnabled);
        // A chapter's reward opens only when every quest of the chapter is rewarded.
        var pack = Account.ChallengeQuestDatas.GetQuestPackData("Pack1");
        Assert.Equal(Account.ChallengeQuestDatas.GetQuestData("CQ1").IsRewarded && Account.ChallengeQuestDatas.GetQuestData("CQ2").IsRewarded, pack.IsChapterRewardEnabled);
        Assert.False(pack.IsChapterRewardEnabled);
    }
}
