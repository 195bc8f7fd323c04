using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[Collection("game")]
public class ScreenTests
{
    public ScreenTests(GameSession session) { }

    [Fact]
    public void APopupShowsItsDataAndItsButtonClosesIt()
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup("EpisodeUnlockConfirmPopup", "{Title}", new object[] { "Episode1", null });
        EngineLoop.Step();
        var popup = window.GetComponentInChildren<EpisodeUnlockConfirmPopup>();
        Assert.Equal("The Lost Forest", popup.EpisodeNameText.text);

        Assert.True(EventSystem.Click(popup.CancelButton.gameObject));
        EngineLoop.Step();
        Assert.True(window == null);
    }

    [Fact]
    public void CustomTextTranslatesItsKeyAndFillsTheParameters()
    {
        var text = new GameObject("Text").AddComponent<CustomText>();
        text.SetText("{AttendanceShop_LeftTime_NextReward}", "3h");
        Assert.Equal("Next reward in 3h", text.text);
    }
}
