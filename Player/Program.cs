// The start: Unity's player loads the first scene and runs its scripts; that scene is not written,
// so this program does the engine's part and no more. It starts the game server stand-in (unless
// GAME_SERVER_URL names one), creates the title scene's first objects, signs in through the Stove
// stand-in and the server, loads the tables, then takes typed commands from its arguments
// (separated by ';') or from standard input, and prints what the open screens show.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
    static readonly Assembly Game = typeof(StoveDummy).Assembly;
    public readonly TextWriter Out;
    Process server;

    public Player(TextWriter output) { Out = output; }

    public static int Main(string[] args)
    {
        var player = new Player(Console.Out);
        try
        {
            if (!player.Start()) return 1;
            var commands = args.Length > 0 ? string.Join(" ", args).Split(';') : ReadLines(Console.In);
            foreach (var command in commands)
                if (!player.Run(command.Trim())) break;
            return 0;
        }
        finally { player.Stop(); }
    }

    static IEnumerable<string> ReadLines(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null) yield return line;
    }

    // The title scene: the event system, then sign-in, the account and the tables.
    public bool Start()
    {
        if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) StartServer();
        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        if (Game.GetType("CustomEventSystem") != null) events.AddComponent(Game.GetType("CustomEventSystem"));
        EngineLoop.Step();

        var stove = Singleton("StoveHandler");
        var network = Singleton("HTTPNetworkManager");
        if (stove == null || network == null)
        {
            Out.WriteLine("sign-in: StoveHandler or HTTPNetworkManager is not in the build yet");
            return true;
        }
        if (!Await(Call(stove, "Login_AsObservable"), "Stove sign-in")) return false;
        Out.WriteLine("signed in as " + typeof(MyAuthInfo).GetProperty("AccountId").GetValue(null));
        if (!Await(Call(network, "Login_AsObservable"), "account")) return false;
        var tables = Game.GetType("TableUtils.Tables");
        if (tables != null) Out.WriteLine("tables: " + tables.GetProperties(BindingFlags.Public | BindingFlags.Static).Count(p => p.GetValue(null) != null) + " loaded");
        return true;
    }

    void StartServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { RedirectStandardOutput = true, UseShellExecute = false });
        server.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
    }

    public void Stop()
    {
        if (server != null && !server.HasExited) server.Kill();
        server = null;
    }

    // One command; false ends the session.
    public bool Run(string command)
    {
        if (command.Length == 0) return true;
        var words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
        try
        {
            switch (words[0])
            {
                case "popup":
                    if (Call(Singleton("DialogManager"), "CreatePopup", arg, "{" + arg + "}", PopupData(rest)) == null) return true;
                    break;
                case "panel":
                    var panelType = Game.GetType("MyEnum.PanelType");
                    object type;
                    if (Enum.TryParse(panelType, arg, out type))
                        Call(Singleton("PanelLayerManager"), "ShowPanel", type, null, new object[0]);
                    else // a panel the title scene holds: as the scene would, under the panel layer
                        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + arg), ((Component)Singleton("PanelLayerManager")).transform).name = arg;
                    break;
                case "back": Call(Singleton("PanelLayerManager"), "HideCurrentPanel", true); break;
                case "click": Out.WriteLine(EventSystem.Click(Find<Selectable>(arg).gameObject) ? "clicked " + arg : arg + " did not react"); break;
                case "toggle": Find<Toggle>(arg).isOn = !Find<Toggle>(arg).isOn; break;
                case "type": EventSystem.Type(Find<InputField>(arg).gameObject, rest ?? ""); break;
                case "pick": Find<Dropdown>(arg).value = int.Parse(rest); break;
                case "wait": EngineLoop.Advance(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "show": break;
                case "quit": return false;
                default: Out.WriteLine("commands: popup NAME [DATA...], panel TYPE-OR-PANEL, back, click NAME, toggle NAME, type NAME TEXT, pick NAME INDEX, wait SECONDS, show, quit"); return true;
            }
            Pump(0.2f);
            Show();
        }
        catch (Exception e)
        {
            Out.WriteLine(command + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        return true;
    }

    // Prints every open screen: its texts, images' sprite names, buttons and whether they can be pressed.
    public void Show()
    {
        var roots = new List<GameObject>();
        foreach (var name in new[] { "PanelLayerManager", "DialogManager" })
        {
            var manager = Singleton(name) as Component;
            if (manager != null) roots.Add(manager.gameObject);
        }
        foreach (var root in roots)
            foreach (Transform screen in root.transform)
                if (screen.gameObject.activeInHierarchy) Print(screen, 0);
    }

    void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var parts = new List<string>();
        var text = Seen<Text>(t);
        if (text != null && !string.IsNullOrEmpty(text.text)) parts.Add("\"" + text.text + "\"");
        var image = Seen<Image>(t);
        if (image != null && image.sprite != null) parts.Add("image " + image.sprite.name);
        var selectable = Seen<Selectable>(t);
        if (selectable != null) parts.Add((selectable is Toggle ? "toggle " + (((Toggle)selectable).isOn ? "on" : "off") : "button") + (selectable.interactable ? "" : " (disabled)"));
        if (depth == 0 || parts.Count > 0) Out.WriteLine(new string(' ', depth * 2) + t.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
        foreach (Transform child in t) Print(child, depth + 1);
    }

    // What an object holds, without building on a blank object what it lacks (as GetComponent does).
    static T Seen<T>(Transform t) where T : Component { return t.GetComponents<T>().FirstOrDefault(); }

    // A popup's data: the typed words as strings, the rest of its slots empty.
    static object[] PopupData(string words)
    {
        var data = new object[8];
        if (words != null) words.Split(' ').CopyTo(data, 0);
        return data;
    }

    static T Find<T>(string name) where T : Component
    {
        var found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.name == name);
        if (found == null) throw new ArgumentException("no open " + typeof(T).Name + " named " + name);
        return found;
    }

    // The game's singletons start themselves on first use; a class not in the build yet answers null.
    static object Singleton(string name)
    {
        var type = Game.GetType(name);
        if (type == null) return null;
        return Game.GetType("MonoBehaviourSingleton`1").MakeGenericType(type).GetProperty("Instance").GetValue(null);
    }

    object Call(object target, string method, params object[] args)
    {
        if (target == null) { Out.WriteLine(method + ": not in the build yet"); return null; }
        var m = target.GetType().GetMethods().First(x => x.Name == method && x.GetParameters().Length >= args.Length);
        var all = m.GetParameters().Select((p, i) => i < args.Length ? args[i] : p.DefaultValue).ToArray();
        return m.Invoke(target, all);
    }

    // Steps frames while real time lets network answers arrive.
    static void Pump(float seconds)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        do { EngineLoop.Step(); Thread.Sleep(1); } while (DateTime.UtcNow < until);
    }

    bool Await(object observable, string what)
    {
        bool done = false;
        Exception error = null;
        UniRx.ObservableExtensions.Subscribe((IObservable<SimpleJSON.JSONNode>)observable, _ => { }, e => { error = e; done = true; }, () => done = true);
        var until = DateTime.UtcNow.AddSeconds(15);
        while (!done && DateTime.UtcNow < until) { EngineLoop.Step(); Thread.Sleep(1); }
        if (done && error == null) return true;
        Out.WriteLine(what + " failed: " + (error != null ? error.Message : "no answer"));
        return false;
    }
}
