using System;
using SimpleJSON;
using TableUtils;
using Xunit;

public class CoreTests
{
    [Fact]
    public void TablesAreLookedUpFromTheirDataFiles()
    {
        Assert.Equal("The Lost Forest", Tables.EpisodeInfo.Get("Episode1")["Name"].Value);
        Assert.Equal(3, Tables.GameConfigInfo.GetInt("InGameSignalCoolDownSeconds"));
        Assert.Equal(100, Tables.MagicGemCostInfo.GetCost("Cost2"));
    }

    [Fact]
    public void LeftTimeShowsDaysOnlyFromOneDayOn()
    {
        Assert.Equal("1d 02:03:04", TimeManager.GetLeftTimeInFormat(new TimeSpan(1, 2, 3, 4)));
        Assert.Equal("26:03:04", TimeManager.GetLeftTimeInFormat(new TimeSpan(1, 2, 3, 4), true));
        Assert.Equal("00:00:00", TimeManager.GetLeftTimeInFormat(TimeSpan.FromSeconds(-5)));
    }

    [Fact]
    public void ServerTimeConvertsBackToLocalTime()
    {
        try
        {
            CMDateTime.SetServerTime(DateTime.UtcNow.AddHours(2).ToString("yyyy-MM-ddTHH:mm:ssZ"));
            var serverNow = TimeManager.GetServerNow();
            Assert.InRange((serverNow - DateTime.Now).TotalMinutes, 119, 121);
            Assert.InRange((TimeManager.ConvertToLocalTimeFromServerTime(serverNow) - DateTime.Now).TotalSeconds, -2, 2);
        }
        finally { CMDateTime.SetServerTime(DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")); }
    }

    [Fact]
    public void QuestRewardNeedsTheCountAndNoEarlierReward()
    {
        var table = JSON.Parse("{\"Q1\":{\"Count\":3}}");
        Assert.False(Util.CanReceiveQuestReward(JSON.Parse("{\"Index\":\"Q1\",\"CurrentCount\":2}"), table));
        Assert.True(Util.CanReceiveQuestReward(JSON.Parse("{\"Index\":\"Q1\",\"CurrentCount\":3}"), table));
        Assert.False(Util.CanReceiveQuestReward(JSON.Parse("{\"Index\":\"Q1\",\"CurrentCount\":3,\"Rewarded\":true}"), table));
    }

    [Fact]
    public void TimeEventIsActiveOnlyInsideItsWindow()
    {
        string At(double hours) { return DateTime.UtcNow.AddHours(hours).ToString("yyyy-MM-ddTHH:mm:ssZ"); }
        JSONNode Event(string start, string end) { return JSON.Parse("{\"TimeLimitParams\":{\"StartAt\":\"" + start + "\",\"EndAt\":\"" + end + "\"}}"); }
        Assert.True(Util.IsTimeEventActive(Util.GetTimeEventState(Event(At(-1), At(1)))));
        Assert.False(Util.IsTimeEventActive(Util.GetTimeEventState(Event(At(1), At(2)))));
        Assert.True(Util.IsTimeEventActive(Util.GetTimeEventState(Event("", ""))));
    }
}
