using System;
using System.IO;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The game as the Player starts it: the server stand-in, the title scene's objects, sign-in.
public class GameSession : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Player Player;
    public readonly bool Started;

    public GameSession()
    {
        EngineLoop.Reset();
        Player = new Player(Output);
        Started = Player.Start();
    }

    public void Dispose() { Player.Stop(); }

    // Steps frames until the request answers (real time passes for the HTTP answer).
    public static JSONNode Await(IObservable<JSONNode> request)
    {
        JSONNode result = null;
        Exception error = null;
        bool done = false;
        UniRx.ObservableExtensions.Subscribe(request, data => result = data, e => { error = e; done = true; }, () => done = true);
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!done && DateTime.UtcNow < until) { EngineLoop.Step(); Thread.Sleep(1); }
        if (error != null) throw error;
        Assert.True(done, "no answer");
        return result;
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameSession> { }
