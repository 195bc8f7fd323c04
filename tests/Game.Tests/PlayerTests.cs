using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

[Collection("game")]
public class PlayerTests
{
    readonly GameSession session;
    public PlayerTests(GameSession session) { this.session = session; }

    [Fact]
    public void TheStartSignsInThroughStoveAndTheServer()
    {
        Assert.True(session.Started, session.Output.ToString());
        Assert.Contains("signed in as 10000123456", session.Output.ToString());
        Assert.Equal("10000123456", MyAuthInfo.AccountId);
        Assert.False(UnityEngine.PlayerPrefs.HasKey("Stove^Password"));   // the sign-in's token is not kept in the preferences
    }

    // Typed words reach the popup as the values it reads; the back key closes the top popup.
    [Fact]
    public void APopupOpensWithTypedDataAndTheBackKeyClosesIt()
    {
        session.Player.Run("popup ChatClickPopup \"Lancer\" false");
        var popup = UnityEngine.Object.FindObjectsOfType<ChatClickPopup>().Single();
        Assert.Contains("NicknameText: \"Lancer\"", session.Output.ToString());

        session.Player.Run("key Escape");
        Assert.True(popup == null);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChatClickPopup>());
    }

    // What the commands printed from here on.
    string Printed(int from) { return session.Output.ToString().Substring(from); }

    // The callback word is the popup's Action<JSONNode>: confirming a chosen mark hands it the mark; none chosen, nothing.
    [Fact]
    public void TheGuildMarkSelectHandsTheChosenMarkToTheCallbackWord()
    {
        int from = session.Output.ToString().Length;
        session.Player.Run("popup GuildMarkIconSelectPopup Action<JSONNode>");
        var popup = UnityEngine.Object.FindObjectsOfType<GuildMarkIconSelectPopup>().Single();
        Assert.True(EventSystem.Click(popup.ConfirmButton.gameObject));
        Assert.DoesNotContain("handed:", Printed(from));
        Assert.True(EventSystem.Click(popup.GuildMarkIconTileList.GetComponentsInChildren<GuildMarkIconListItem>()[1].Button.gameObject));
        Assert.True(EventSystem.Click(popup.ConfirmButton.gameObject));
        Assert.Contains("handed: {\"Index\":\"Mark2\",\"Type\":\"Basic\"", Printed(from));
    }

    // A list of strings word: the magic tower floor's detail shows one icon per enemy hero index.
    [Fact]
    public void TheMagicTowerDetailShowsTheFloorsEnemyHeroesFromAListWord()
    {
        session.Player.Run("popup MagicTowerDetailInfoPopup {\"EnemyEvolveGrade\":4,\"EnemyHeroLevel\":40} \"God001\" List<string>(\"Hero003\" \"Hero004\")");
        var popup = UnityEngine.Object.FindObjectsOfType<MagicTowerDetailInfoPopup>().Single();
        Assert.Equal(new[] { "Lv.40", "Lv.40" }, popup.HeroIconContainer.GetComponentsInChildren<HeroIcon>().Select(icon => icon.Level.text));
        Assert.Equal("Aurora", popup.MagicEffectTitle.text);
        MonoBehaviourSingleton<PanelLayerManager>.Instance.HideAllPopupWindows();
    }
}
