using BestHTTP;
using UnityEngine;
using Xunit;

[Collection("game")]
public class NetworkTests
{
    public NetworkTests(GameSession session) { }

    [Fact]
    public void ARequestToTheServerUpdatesTheAccount()
    {
        var account = MonoBehaviourSingleton<MyAccountInfo>.Instance;
        account.SummonTemple.Value = new SimpleJSON.JSONClass();
        GameSession.Await(MonoBehaviourSingleton<HTTPNetworkManager>.Instance.GetSummonTemple_AsObservable());
        Assert.Equal(12, account.SummonTemple.Value["Mileage"].AsInt);
    }

    [Fact]
    public void AServerErrorReachesProcessRequestError()
    {
        var network = MonoBehaviourSingleton<HTTPNetworkManager>.Instance;
        Assert.ThrowsAny<System.Exception>(() => GameSession.Await(UniRx.Observable.Do(network.Request("/no-such-route", HTTPMethods.Get), _ => { }, network.ProcessRequestError)));
        EngineLoop.Step();
        Assert.Contains(Object.FindObjectsOfType<MessageWindow>(), w => w.MessageText.text.Contains("nw_NotFound"));
    }
}
