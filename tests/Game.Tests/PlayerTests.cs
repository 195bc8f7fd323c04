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
}
