using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameSession;

// Mission events, job events and time rewards, opened as the lobby's scene panels hold them.
[Collection("game")]
public class EventTests
{
    public EventTests(GameSession session) { }

    static T Open<T>() where T : MonoBehaviour
    {
        var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + typeof(T).Name), MonoBehaviourSingleton<PanelLayerManager>.Instance.transform);
        var panel = go.GetComponent<T>();
        EngineLoop.Step();
        EngineLoop.Step();
        GameSession.StepUntil(() => BestHTTP.HTTPManager.Pending == 0);   // the panel's own requests answered, as before a player's touch
        return panel;
    }

    [Fact]
    public void MissionEventPanelShowsTheEventsSubPanelAndItsRewardIsReceived()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var panel = Open<MissionEventPanel>();
        var sub = panel.GetComponentInChildren<MissionEventType008_Panel>();
        Assert.Equal(1, sub.GetComponent<CanvasGroup>().alpha);   // the first tab with a reward to receive is shown
        Assert.Equal("{MissionEvent_Mission8_WinCount}", sub.ProgressCustomText.name);
        var items = sub.RewardContainer.GetComponentsInChildren<MissionEventType008_RewardItem>();
        Assert.Equal(new[] { "Win 5 battles", "Win 10 battles" }, items.Select(i => i.Desc.text));
        Assert.True(items[0].ReceiveRewardButton.interactable);
        Assert.False(items[1].ReceiveRewardButton.interactable);

        Assert.True(EventSystem.Click(items[0].ReceiveRewardButton.gameObject));
        StepUntil(() => account.MissionEventDatas.Value["Mission8"]["WinUsedCount"].AsInt == 5);
        Assert.Contains(Object.FindObjectsOfType<CommonRewardSimplePopup>(), p => p != null);
        Object.Destroy(panel.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void JobEventPanelShowsTheJobEventsAndAJobRewardIsReceived()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var panel = Open<JobEventPanel>();
        var world = panel.GetComponentInChildren<WorldJobEventSubPanel>();
        Assert.IsType<TabButtonAlarm>(panel.VerticalTabList.GetSelectedTabButton());
        Assert.Equal("te4", panel.VerticalTabList.GetSelectedTabButtonEventValue());   // the job event, whose reward waits
        var tab = panel.VerticalTabList.GetSelectedTabButton();
        Assert.Equal("jobevent1", tab.transform.Find("Image").GetComponent<Image>().sprite.name);   // its icon in its own image, not in the alarm's
        Assert.Null(tab.RedAlarmImage.sprite);
        Assert.Equal(3, world.GetComponentsInChildren<WorldJobRankRewardItem>().Length);
        Assert.Equal("Rebuild", world.WorldJobEventName.text);
        Assert.Contains(world.GetComponentsInChildren<WorldJobListItem>(), i => i.Name.text == "World Job 1" && i.Count.text == "2/10");
        var job = panel.GetComponentsInChildren<JobListItem>().First(i => i.Name.text == "Hunt 3 wolves");
        Assert.True(job.ReceiveRewardButton.interactable);

        Assert.True(EventSystem.Click(job.ReceiveRewardButton.gameObject));
        StepUntil(() => account.GetJobEventDataByJobInfoIndex("Job1")["UsedCount"].AsInt == 3);
        Assert.False(Util.CheckJobRewardEnabled("Job1"));
        Object.Destroy(panel.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void WorldJobRowsShowTheirRewardsAndABonusIsReceivedAtItsCount()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var saved = account.WorldJobEventDatas.Value["WorldJobEvent1"];
        var panel = Open<JobEventPanel>();
        try
        {
            var rows = panel.GetComponentsInChildren<WorldJobListItem>();
            var below = rows.First(i => i.Name.text == "World Job 1");   // 2 of its bonus count 5
            var at = rows.First(i => i.Name.text == "World Job 2");   // 5 of 5
            Assert.Equal(new[] { "100", "30", "20" }, new[] { below.RewardWhenSucceededIcons[0], below.RewardWhenFailedIcons[0], below.BonusRewardContainer.RewardIcons[0] }.Select(i => i.Count.text));
            Assert.False(below.BonusRewardContainer.ReceiveRewardButton.interactable);
            Assert.True(EventSystem.Click(at.BonusRewardContainer.ReceiveRewardButton.gameObject));
            StepUntil(() => at.BonusRewardContainer.Completed.activeSelf);
            Assert.Equal(170, account.EventToken.Value);
        }
        finally
        {
            account.SetMyAccountWithKey("WorldJobEvents", new SimpleJSON.JSONArray { saved });
            Object.Destroy(panel.gameObject);
            EngineLoop.Step();
        }
    }

    [Fact]
    public void MissionEventTabsShowTheSevenDaysAndTheBattleflagEvents()
    {
        var panel = Open<MissionEventPanel>();
        var tabs = panel.VerticalTabList;
        Assert.True(EventSystem.Click(tabs.GetTabButton(tabs.GetIndexByEventValue("te5")).gameObject));
        var days = panel.GetComponentInChildren<MissionEventType007_Panel>();
        Assert.Equal(1, days.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new[] { "Win 3 battles", "Log in" }, days.CustomLayoutManager_.ItemContainer.GetComponentsInChildren<MissionEventType007_RewardItem>().Select(i => i.Desc.text));
        Assert.True(EventSystem.Click(days.TabList_.GetTabButton(1).gameObject));   // day 2
        Assert.Equal(new[] { "Summon a hero" }, days.CustomLayoutManager_.ItemContainer.GetComponentsInChildren<MissionEventType007_RewardItem>().Select(i => i.Desc.text));

        var flags = panel.GetComponentInChildren<MissionEventBattleflagPanel>();
        Assert.Equal(new[] { "4/6", "1/2" }, flags.ItemContainer.Select(c => c.GetComponentInChildren<MissionEventBattleflagItem>().Count.text));
        Assert.Equal("1/4", flags.MissionEventBattleflagProgressItem_.ProgressText.text);   // one flag raised of four
        // the last flag received while the wins go on: completed, nothing more to receive
        var win = flags.ItemContainer[0].GetComponentInChildren<MissionEventBattleflagItem>();
        win.Init(JSONManager.GetSJObject("MissionEventBattleflagInfo")["Win"], SimpleJSON.JSON.Parse("{\"WinCount\":7,\"WinUsedCount\":6}"));
        Assert.True(win.Completed.activeSelf);
        Assert.False(win.ReceiveRewardButton.gameObject.activeSelf);
        Object.Destroy(panel.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void TimeRewardNoticeOpensTheAccountPopupsTimeRewardTabThatReceivesTheCurrentReward()
    {
        var notice = Open<TimeRewardNotice>();
        Assert.True(EventSystem.Click(notice.NoticeButtonContainer.gameObject));
        EngineLoop.Step();
        var popup = MonoBehaviourSingleton<DialogManager>.Instance.GetPopupWindow("AccountPopup").GetComponentInChildren<AccountPopup>();
        Assert.Equal((int)MyEnum.AccountPopupTabType.TimeReward, popup.TabList.SelectedButtonIndex);
        var panel = popup.TimeRewardPanel;
        Assert.True(panel.gameObject.activeInHierarchy);
        var current = panel.CurrentTimeReward.Get<TimeRewardListItem>();
        Assert.StartsWith("Reward at ", current.NameText.text);
        Assert.Equal("1000", current.RewardPrefabAttacher.Get<PropertyIcon>().Count.text);
        Assert.True(current.RewardButton.gameObject.activeSelf);

        Assert.True(EventSystem.Click(current.RewardButton.gameObject));
        StepUntil(() => !current.RewardButton.gameObject.activeSelf);
        Assert.True(current.RewardReceived.activeSelf);
        notice.UpdateUI();
        Assert.False(notice.NoticeButtonContainer.gameObject.activeSelf);
        Object.Destroy(notice.gameObject);
        MonoBehaviourSingleton<DialogManager>.Instance.Destroy("AccountPopup");
        EngineLoop.Step();
    }

    [Fact]
    public void AMissionEventRewardIsEnabledWhileProgressExceedsWhatWasReceived()
    {
        var datas = MonoBehaviourSingleton<MyAccountInfo>.Instance.MissionEventDatas.Value;
        datas["Rule"] = SimpleJSON.JSON.Parse("{\"Type\":\"Rule\",\"WinCount\":3,\"WinUsedCount\":3}");
        Assert.False(Util.CheckMissionEventRewardEnabled("Rule"));
        datas["Rule"]["WinCount"].AsInt = 4;
        Assert.True(Util.CheckMissionEventRewardEnabled("Rule"));
        datas.Remove("Rule");
        Assert.False(Util.CheckMissionEventRewardEnabled("Rule"));
    }

    [Fact]
    public void AJobRewardIsEnabledWhenItsCountReachesTheNextStepAndNotWhenTheJobIsDone()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        var saved = account.JobEventDatas.Value["JobEvent1"];
        try
        {
            void Job(int count, int used) => account.SetMyAccountWithKey("JobEvents", SimpleJSON.JSON.Parse("[{\"Index\":\"JobEvent1\",\"Jobs\":[{\"Index\":\"Job1\",\"Count\":" + count + ",\"UsedCount\":" + used + "}]}]"));
            Job(2, 0);
            Assert.False(Util.CheckJobRewardEnabled("Job1"));   // the first step asks 3
            Job(3, 0);
            Assert.True(Util.CheckJobRewardEnabled("Job1"));
            Job(5, 3);
            Assert.False(Util.CheckJobRewardEnabled("Job1"));   // the next step asks 6
            Job(6, 6);
            Assert.False(Util.CheckJobRewardEnabled("Job1"));   // every step received
            Assert.True(Util.IsRewardedJob("Job1"));
            Assert.False(Util.CheckJobRewardEnabled("Job2"));   // no progress on it
        }
        finally { account.SetMyAccountWithKey("JobEvents", new SimpleJSON.JSONArray { saved }); }
    }
}
