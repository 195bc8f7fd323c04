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
using System.Linq.Expressions;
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
    static readonly ILookup<string, Type> GameTypes = Game.GetTypes().ToLookup(t => t.Name);   // the game's types by their short name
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
        foreach (var manager in TitleSceneManagers) Singleton(manager);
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
        foreach (var atlas in Atlases)
        {
            MonoBehaviourSingleton<ResourceManager>.Instance.Load("Atlas/" + atlas.Value);
            Singleton<TextureAtlasManager>.Instance.Add(atlas.Key, atlas.Value);
        }
        return true;
    }

    // The managers the title scene holds and nothing else creates.
    static readonly string[] TitleSceneManagers = { "TuneManager", "TapjoyManager", "CrashReport", "UTNotificationsManager" };

    // The texture atlases the game asks for, as the title scene loads them (blank art, its rect info in the tables' folder).
    static readonly Dictionary<TextureAtlasManager.KIND, string> Atlases = new Dictionary<TextureAtlasManager.KIND, string>
    {
        { TextureAtlasManager.KIND.PORTRAIT, "Portrait" }, { TextureAtlasManager.KIND.SKILL, "Skill" }, { TextureAtlasManager.KIND.BUFF, "Buff" },
        { TextureAtlasManager.KIND.ALPHA, "Alpha" }, { TextureAtlasManager.KIND.GRADE, "Grade" }, { TextureAtlasManager.KIND.ETC, "Etc" },
        { TextureAtlasManager.KIND.RANDOMBOX, "RandomBox" },
    };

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
        var words = Words(command);
        string arg = words.Count > 1 ? words[1] : null;
        var rest = words.Skip(2).ToList();
        try
        {
            switch (words[0])
            {
                case "popup":
                    if (Call(Singleton("DialogManager"), "CreatePopup", arg, "{" + arg + "}", PopupData(rest)) == null) return true;
                    break;
                case "panel": ShowPanel(arg, rest); break;
                case "back": Call(Singleton("PanelLayerManager"), "HideCurrentPanel", true); break;
                case "click": Click(arg, rest.Count > 0 ? int.Parse(rest[0]) : 1); break;
                case "toggle": var toggle = Find<Toggle>(arg); toggle.isOn = !toggle.isOn; break;
                case "type": EventSystem.Type(Find<InputField>(arg).gameObject, string.Join(" ", rest.Select(Unquote))); break;
                case "pick": Find<Dropdown>(arg).value = int.Parse(rest[0]); break;
                case "key":
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                    EngineLoop.Step();
                    break;
                case "wait": Pump((int)Math.Ceiling(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) * 30)); break;
                case "show": break;
                case "quit": return false;
                default: Out.WriteLine("commands: popup NAME [DATA...], panel TYPE-OR-PANEL [DATA...], back, click NAME [N], key KEY, toggle NAME, type NAME TEXT, pick NAME INDEX, wait SECONDS, show, quit"); return true;
            }
            Pump(FramesPerCommand);
            Show();
        }
        catch (Exception e)
        {
            Out.WriteLine(command + ": " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        return true;
    }

    // A command's words: a quoted phrase, or a JSON value with its spaces, is one word.
    static List<string> Words(string command)
    {
        var words = new List<string>();
        int i = 0;
        while (i < command.Length)
        {
            if (command[i] == ' ') { i++; continue; }
            int start = i, depth = 0;
            bool quoted = false;
            for (; i < command.Length; i++)
            {
                char c = command[i];
                if (c == '"' && (i == 0 || command[i - 1] != '\\')) quoted = !quoted;
                else if (!quoted && (c == '{' || c == '[' || c == '(')) depth++;
                else if (!quoted && (c == '}' || c == ']' || c == ')')) depth--;
                else if (c == ' ' && !quoted && depth <= 0) break;
            }
            words.Add(command.Substring(start, i - start));
        }
        return words;
    }

    static string Unquote(string word) { return word.Length > 1 && word[0] == '"' && word[word.Length - 1] == '"' ? word.Substring(1, word.Length - 2) : word; }

    // A typed word as the value a screen reads: a number, true/false, JSON, a game enum's Type.Member, a quoted phrase,
    // null, @ID (@ID,@ID...) the account's record(s) with that id, (WORDS...) a list of values, a game struct's name its
    // empty value, Type{JSON} a game object made from that JSON, List<T>(WORDS...) a list of that type, Action or
    // Action<T...> a callback that prints what it is handed.
    object Value(string word)
    {
        int number;
        bool flag;
        if (word == "null") return null;
        if (word.StartsWith("\"")) return Unquote(word);
        if (word.StartsWith("{") || word.StartsWith("[")) return SimpleJSON.JSON.Parse(word);
        if (word.StartsWith("(") && word.EndsWith(")")) return Words(word.Substring(1, word.Length - 2)).Select(Value).ToArray();
        if (word == "Action" || word.StartsWith("Action<")) return Callback(TypeNamed(word));
        int paren = word.IndexOf('(');
        if (word.StartsWith("List<") && paren > 0 && word.EndsWith(")"))
        {
            var list = (System.Collections.IList)Activator.CreateInstance(TypeNamed(word.Substring(0, paren)));
            foreach (var item in Words(word.Substring(paren + 1, word.Length - paren - 2))) list.Add(Value(item, list.GetType().GetGenericArguments()[0]));
            return list;
        }
        int brace = word.IndexOf('{');
        var made = GameTypes[brace > 0 ? word.Substring(0, brace) : word].FirstOrDefault(t => !t.IsEnum);
        if (made != null && brace > 0) return Activator.CreateInstance(made, SimpleJSON.JSON.Parse(word.Substring(brace)));
        if (made != null && made.IsValueType) return Activator.CreateInstance(made);
        if (word.StartsWith("@"))
        {
            var records = word.Split(',').Select(id => Record(id.TrimStart('@'))).ToList();
            if (!word.Contains(",")) return records[0];
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(records[0].GetType()));
            foreach (var r in records) list.Add(r);
            return list;
        }
        if (int.TryParse(word, out number)) return number;
        if (bool.TryParse(word, out flag)) return flag;
        int dot = word.LastIndexOf('.');
        if (dot > 0)
        {
            var type = GameTypes[word.Substring(0, dot)].FirstOrDefault(t => t.IsEnum && Enum.IsDefined(t, word.Substring(dot + 1)));
            if (type != null) return Enum.Parse(type, word.Substring(dot + 1));
        }
        return word;
    }

    // The account's record with that id: a hero, an equipment, a time event.
    static object Record(string id)
    {
        var account = MyAccountInfo.Instance;
        var hero = account.GetAllHeroDatas().ContainsKey(id) ? account.GetHeroData(id) : null;
        if (hero != null) return hero;
        var equipment = account.GetEquipment(id);
        if (equipment != null && equipment.Count > 0) return equipment;
        var timeEvent = account.GetTimeEventDataById(id);
        if (timeEvent != null) return timeEvent;
        throw new ArgumentException("the account holds no record " + id);
    }

    // A type by its C# name (Action<JSONNode>, List<string>): a built-in one, System's (Action, List), SimpleJSON's or the game's.
    static Type TypeNamed(string name)
    {
        int open = name.IndexOf('<');
        var arguments = new List<Type>();
        for (int i = open + 1, depth = 0, start = i; open > 0 && i < name.Length; i++)
        {
            if (name[i] == '<') depth++;
            else if (name[i] == '>' && depth > 0) depth--;
            else if (name[i] == ',' && depth == 0 || name[i] == '>') { arguments.Add(TypeNamed(name.Substring(start, i - start).Trim())); start = i + 1; }
        }
        string outer = open > 0 ? name.Substring(0, open) + "`" + arguments.Count : name;
        Type type;
        if (!BuiltInTypes.TryGetValue(outer, out type))
            type = Type.GetType("System." + outer) ?? Type.GetType("System.Collections.Generic." + outer) ?? typeof(SimpleJSON.JSONNode).Assembly.GetType("SimpleJSON." + outer)
                ?? Game.GetType(outer) ?? GameTypes[outer].FirstOrDefault();
        if (type == null) throw new ArgumentException("no type " + name);
        return arguments.Count > 0 ? type.MakeGenericType(arguments.ToArray()) : type;
    }
    static readonly Dictionary<string, Type> BuiltInTypes = new Dictionary<string, Type> { { "string", typeof(string) }, { "int", typeof(int) }, { "bool", typeof(bool) } };

    // A callback of that delegate type that prints what it is handed.
    Delegate Callback(Type type)
    {
        var parameters = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
        Action<object[]> print = values => Out.WriteLine("handed: " + string.Join(", ", values.Select(Described)));
        var handed = Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))));
        return Expression.Lambda(type, Expression.Invoke(Expression.Constant(print), handed), parameters).Compile();
    }
    static string Described(object value)
    {
        if (value == null) return "null";
        if (value is System.Collections.IEnumerable && !(value is string) && !(value is SimpleJSON.JSONNode))
            return "(" + string.Join(" ", ((System.Collections.IEnumerable)value).Cast<object>().Select(Described)) + ")";
        return value.ToString();
    }

    // A word as a method's parameter of that type.
    object Value(string word, Type type)
    {
        if (type == typeof(string)) return Unquote(word);
        if (type.IsEnum) return Enum.Parse(type, word.Substring(word.LastIndexOf('.') + 1));
        if (type == typeof(TimeEventState)) return Util.GetTimeEventState(MyAccountInfo.Instance.GetTimeEventDataById(word.TrimStart('@')));
        if (type == typeof(HeroData)) return Record(word.TrimStart('@'));
        var value = Value(word);
        return value is IConvertible && !type.IsInstanceOfType(value) ? Convert.ChangeType(value, type) : value;
    }

    // A panel of PanelType through PanelLayerManager (the words as its ApplyData's); any other panel as the title scene
    // holds it, under the panel layer. A panel that takes no ApplyData has its public Init handed the words, as the
    // missing opener would.
    void ShowPanel(string name, List<string> words)
    {
        var panelType = Game.GetType("MyEnum+PanelType") ?? Game.GetType("MyEnum.PanelType");
        var layer = Singleton("PanelLayerManager");
        object type;
        GameObject panel;
        if (Enum.TryParse(panelType, name, out type) && Enum.IsDefined(panelType, type))
        {
            Call(layer, "ShowPanel", type, null, words.Select(Value).ToArray());
            panel = (GameObject)Call(layer, "GetCurrentPanel");
            if (words.Count == 0 || panel.GetComponents<MonoBehaviour>().Any(m => HasMethod(m, "ApplyData"))) return;
        }
        else
        {
            panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/" + name), ((Component)layer).transform);
            panel.name = name;
            Call(layer, "ShowScenePanel", panel, null, new object[0]);
        }
        EngineLoop.Step();
        foreach (var script in panel.GetComponents<MonoBehaviour>())
        {
            var init = script.GetType().GetMethods().FirstOrDefault(m => m.Name == "Init" && m.GetParameters().Count(p => !p.IsOptional && !IsParams(p)) <= words.Count
                && (m.GetParameters().Length >= words.Count || m.GetParameters().Any(IsParams)));
            if (init == null) continue;
            var ps = init.GetParameters();
            init.Invoke(script, ps.Select((p, i) => IsParams(p) ? words.Skip(i).Select(Value).ToArray()
                : i < words.Count ? Value(words[i], p.ParameterType) : p.DefaultValue).ToArray());
            return;
        }
    }

    static bool IsParams(ParameterInfo p) { return p.IsDefined(typeof(ParamArrayAttribute), false); }
    static bool HasMethod(MonoBehaviour m, string name) { return m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null; }

    // Presses the n-th open button (or toggle) of that name; else the immediate-mode GUI button of that label.
    void Click(string name, int n)
    {
        var target = Named<Selectable>(name, n);
        if (target != null)
        {
            Out.WriteLine(EventSystem.Click(target.gameObject) ? "clicked " + name : name + " did not react");
            return;
        }
        GUI.Press(name);
        EngineLoop.Step();
        if (GUI.Pressing(name)) { GUI.Press(null); throw new ArgumentException("no open Selectable named " + name); }
        Out.WriteLine("clicked " + name);
    }

    // The open screens' objects in the order Show prints them.
    IEnumerable<Transform> Open()
    {
        foreach (var screen in Screens())
            foreach (var t in Tree(screen)) yield return t;
    }
    static IEnumerable<Transform> Tree(Transform t)
    {
        if (!Shown(t)) yield break;
        yield return t;
        foreach (Transform child in t)
            foreach (var x in Tree(child)) yield return x;
    }

    const int FramesPerCommand = 10;

    // Advances the game by that many frames; before each, real time passes until the network answers what was sent.
    static void Pump(int frames)
    {
        var until = DateTime.UtcNow.AddSeconds(15);
        for (int i = 0; i < frames || (BestHTTP.HTTPManager.Pending > 0 && i < frames + 30); i++)
        {
            while (BestHTTP.HTTPManager.InFlight > 0 && DateTime.UtcNow < until) Thread.Sleep(1);
            EngineLoop.Step();
        }
    }

    // Prints every open screen: its texts, images' sprite names, buttons and whether they can be pressed.
    public void Show()
    {
        foreach (var screen in Screens()) Print(screen, 0);
    }

    // The open screens: the panels, the popups and the tooltips.
    IEnumerable<Transform> Screens()
    {
        foreach (var name in new[] { "PanelLayerManager", "DialogManager", "TooltipManager" })
        {
            var type = Game.GetType(name);
            var created = type == null ? null : Game.GetType("MonoBehaviourSingleton`1").MakeGenericType(type).GetMethod("IsCreated");
            if (created == null || !(bool)created.Invoke(null, null)) continue;
            foreach (Transform screen in ((Component)Singleton(name)).transform.Cast<Transform>().ToArray())
                if (screen.gameObject.activeInHierarchy) yield return screen;
        }
    }

    void Print(Transform t, int depth)
    {
        if (!Shown(t)) return;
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

    // An object on screen: active, and not scaled away (as a list hides the rows it does not use).
    static bool Shown(Transform t) { return t.gameObject.activeInHierarchy && t.localScale != Vector3.zero; }

    // What an object holds, without building on a blank object what it lacks (as GetComponent does).
    static T Seen<T>(Transform t) where T : Component { return t.GetComponents<T>().FirstOrDefault(); }

    // A popup's data: the typed words as the values it reads, the rest of its slots empty.
    object[] PopupData(List<string> words)
    {
        var data = new object[Math.Max(8, words.Count)];
        words.Select(Value).ToArray().CopyTo(data, 0);
        return data;
    }

    T Find<T>(string name) where T : Component
    {
        var found = Named<T>(name, 1);
        if (found == null) throw new ArgumentException("no open " + typeof(T).Name + " named " + name);
        return found;
    }

    // The n-th open T of that name in the order Show prints; else the n-th of any active object outside the screens.
    T Named<T>(string name, int n) where T : Component
    {
        return Open().Where(t => t.name == name).Select(t => Seen<T>(t)).Where(c => c != null).Skip(n - 1).FirstOrDefault()
            ?? UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy && c.name == name).Skip(n - 1).FirstOrDefault();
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
