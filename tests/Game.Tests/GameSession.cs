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
        // Saved settings of its own, as on a new device: none left by Player runs.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        EngineLoop.Reset();
        Player = new Player(Output);
        Started = Player.Start();
    }

    public void Dispose() { Player.Stop(); }

    // Steps frames until the condition holds (real time passes for HTTP answers).
    public static void StepUntil(Func<bool> done)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!done() && DateTime.UtcNow < until) { EngineLoop.Step(); Thread.Sleep(1); }
        Assert.True(done(), "no answer");
    }

    // Steps frames until the request answers.
    public static JSONNode Await(IObservable<JSONNode> request)
    {
        JSONNode result = null;
        Exception error = null;
        bool done = false;
        UniRx.ObservableExtensions.Subscribe(request, data => result = data, e => { error = e; done = true; }, () => done = true);
        StepUntil(() => done);
        if (error != null) throw error;
        return result;
    }

    // A popup opened through the game's DialogManager, with its data.
    public static T Popup<T>(string name, params object[] data) where T : Component
    {
        var window = MonoBehaviourSingleton<DialogManager>.Instance.CreatePopup(name, "{" + name + "}", data);
        EngineLoop.Step();
        return window.GetComponentInChildren<T>();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameSession> { }
