using System.Linq;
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
}
