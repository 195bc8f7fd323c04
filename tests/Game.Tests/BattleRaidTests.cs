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
    public BattleRaidTests(GameSession session) { }

    // Steps frames until the screen shows what a request answered (real time passes for the HTTP answer).
    [Fact]
    public void ClearTicketsPlayTheStageAndShowTheRewards()
    {
        MonoBehaviourSingleton<PanelLayerManager>.Instance.ShowPanel(MyEnum.PanelType.GameReady);
        MonoBehaviourSingleton<GameReadyPanel>.Instance.Init(MyEnum.GAME_MODE.Campaign, default(LoadScene.LastSceneData), JSON.Parse("{\"Difficulty\":\"Normal\",\"Act\":1,\"Step\":2}"));
        var popup = Popup<ContinuousCampaignClearTicketConditionPopup>("ContinuousCampaignClearTicketConditionPopup");
        Assert.Equal("5/5", popup.TargetPlayCountText.text);

        EventSystem.Click(popup.MinusButton.gameObject);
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
        Assert.Equal(new[] { "Difficulty 5", "Difficulty 10" }, items.Select(item => item.NameText.text));
        Assert.Equal(new[] { true, false }, items.Select(item => item.AlphaCover.activeSelf));   // difficulty 5's was received
        UnityEngine.Object.Destroy(reward.gameObject);
        MonoBehaviourSingleton<DialogManager>.Instance.DestroyAllPopupWindow();
        EngineLoop.Step();
    }

    [Fact]
    public void ARaidInviteShowsTheFriendAndAcceptingJoinsTheRaid()
    {
        RaidManager.Instance.AddRaidPartyInvite(MyEnum.RaidPartyInviteType.Accept, "Lancer", 1, 1);
        var popup = Popup<RaidPartyInvitesReceivePopup>("RaidPartyInvitesReceivePopup");
        RaidPartyInvitesReceiveListItem item = null;
        StepUntil(() => (item = popup.GetComponentsInChildren<RaidPartyInvitesReceiveListItem>().FirstOrDefault(i => i.NicknameText.text == "Lancer")) != null);

        Assert.True(EventSystem.Click(item.AcceptButton.gameObject));
        Assert.False(RaidManager.Instance.IsAleadyInvite(MyEnum.RaidPartyInviteType.Accept, "Lancer"));
        StepUntil(() => popup == null);
    }

    [Fact]
    public void TheBossBarShowsTheBossTheBattleHoldsUntilItDies()
    {
        var bossUI = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/BossUI"), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform).GetComponent<BossUI>();
        EngineLoop.Step();
        var boss = new GameObject("Boss").AddComponent<Hero>();
        boss.Init(JSON.Parse("{\"Id\":\"b1\",\"Index\":\"Hero002\",\"IsBoss\":true}"), MyEnum.ALLIANCE_TYPE.ENEMY);
        var battle = MonoBehaviourSingleton<BattleSceneManager>.Instance;
        boss.SetPosition("B1");
        battle.StartBattle(MyEnum.GAME_MODE.Campaign, JSON.Parse(
            "{\"Stages\":[{\"UserA\":{\"Nickname\":\"IamStove\"},\"UserB\":{\"Nickname\":\"Boss\",\"IsAi\":true}}],\"MicroCmds\":[{\"Time\":0.5,\"Cmd\":\"Die\",\"HeroId\":\"b1\"}]}"));
        var bar = bossUI.GetComponentInChildren<BossUIBar>();
        Assert.Equal("{HeroName_Hero002}", bar._name.text);
        Assert.Same(boss, bar.Hero);

        EngineLoop.Advance(1f);
        Assert.True(boss.Death);
        Assert.Null(bar.Hero);
        UnityEngine.Object.Destroy(bossUI.gameObject);
        UnityEngine.Object.Destroy(boss.gameObject);
    }

    [Fact]
    public void AFriendlyMatchFindsTheFriendAndOpensGameReady()
    {
        var popup = Popup<FriendlyMatchPopup>("FriendlyMatchPopup", "Lancer");
        Assert.Equal("Lancer", popup.NicknameInputField.text);

        Assert.True(EventSystem.Click(popup.StartMatchButton.gameObject));
        StepUntil(() => popup == null);
        Assert.Equal(MyEnum.GAME_MODE.Friend, MonoBehaviourSingleton<GameReadyPanel>.Instance.GameMode);
        Assert.True(MonoBehaviourSingleton<GameReadyPanel>.Instance.gameObject.activeInHierarchy);
    }
}
