// The game server stand-in: not the real server. A plain program on 127.0.0.1 (port from the
// setting GAME_SERVER_PORT, or the first argument) that answers the routes the client calls from
// one JSON account document (account.json beside it). A route's path names the part of the
// document it answers: "/user/hero" is document["user"]["hero"]; a segment the document does not
// hold (an id) matches the key "*". POST answers from document["post"] first, then the same tree.
// A node that answers itself and holds child routes too keeps its own answer under the key "=":
// with "sub-inventory": { "=": [...], "expand": {...} }, "/user/equipment/sub-inventory" answers
// the list and "/user/equipment/sub-inventory/expand" the "expand" part.
// An answer may name the request's fields, filled from the request's JSON body: a string
// "{{EquipmentId}}" becomes the body's EquipmentId value (a number stays a number), so that the
// answer is about the item the client asked about. A field the body lacks stays as written.
// Where the client may ask about several records, an answer holds one for each under the key
// "?Field": { "?EquipmentId": { "e4": {...}, "e6": {...}, "*": {...} } } answers the part named
// by the body's EquipmentId ("*" when none is named). Such an object may stand anywhere in the
// answer; where the body's Field is a list (EquipmentIds), it becomes the list of the parts named
// by the list's items, one for each record asked.
// A route the document does not hold answers 404 with an error body.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public static class GameServer
{
    public static JsonNode Find(JsonNode root, string method, string path)
    {
        string[] segments = path.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (method == "POST")
        {
            var posted = Walk(root["post"], segments);
            if (posted != null) return posted;
        }
        return Walk(root, segments);
    }

    static JsonNode Walk(JsonNode node, string[] segments)
    {
        foreach (var segment in segments)
        {
            var obj = node as JsonObject;
            if (obj == null) return null;
            node = obj.ContainsKey(segment) ? obj[segment] : obj.ContainsKey("*") ? obj["*"] : null;
        }
        var own = node as JsonObject;
        return own != null && own.ContainsKey("=") ? own["="] : node;
    }

    // Each object {"?Field": {...}} in the answer becomes its part named by the body's Field, or
    // the list of the parts named by the items of a list Field.
    static JsonNode Pick(JsonNode node, JsonObject fields)
    {
        var obj = node as JsonObject;
        var list = node as JsonArray;
        if (obj != null && obj.Count == 1 && obj.First().Key.StartsWith("?"))
        {
            var field = fields != null ? fields[obj.First().Key.Substring(1)] : null;
            var choices = obj.First().Value as JsonObject;
            var items = field as JsonArray;
            if (items != null)
                return new JsonArray(items.Select(item => Pick(Choose(choices, item), fields)).ToArray());
            return Pick(Choose(choices, field), fields);
        }
        if (obj != null)
        {
            var picked = new JsonObject();
            foreach (var pair in obj)
                picked[pair.Key] = Pick(pair.Value, fields);
            return picked;
        }
        if (list != null)
            return new JsonArray(list.Select(item => Pick(item, fields)).ToArray());
        return node != null ? node.DeepClone() : null;
    }

    static JsonNode Choose(JsonObject choices, JsonNode field)
    {
        string name = field != null ? field.ToString() : "*";
        return choices.ContainsKey(name) ? choices[name] : choices["*"];
    }

    // Each string "{{Field}}" of the answer becomes the request body's value of Field.
    static string Fill(string answer, JsonObject fields)
    {
        if (fields == null) return answer;
        return Regex.Replace(answer, "\"\\{\\{(\\w+)\\}\\}\"", m => fields[m.Groups[1].Value] != null ? fields[m.Groups[1].Value].ToJsonString() : m.Value);
    }

    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "18480";
        string file = Path.Combine(AppContext.BaseDirectory, "account.json");
        var document = JsonNode.Parse(File.ReadAllText(file));
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/");
        while (true)
        {
            var context = listener.GetContext();
            try { Answer(document, context); }
            catch (Exception e) { Console.WriteLine("request failed: " + e.Message); }
        }
    }

    static JsonObject Fields(HttpListenerRequest request)
    {
        if (!request.HasEntityBody) return null;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            try { return JsonNode.Parse(reader.ReadToEnd()) as JsonObject; }
            catch (System.Text.Json.JsonException) { return null; }
        }
    }

    static void Answer(JsonNode document, HttpListenerContext context)
    {
        var request = context.Request;
        var fields = Fields(request);
        var answer = Pick(Find(document, request.HttpMethod, request.Url.AbsolutePath), fields);
        string body = answer != null ? Fill(answer.ToJsonString(), fields)
            : "{\"ErrorCode\":\"NotFound\",\"Message\":\"no route " + request.Url.AbsolutePath + "\"}";
        Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + (answer != null ? 200 : 404));
        context.Response.StatusCode = answer != null ? 200 : 404;
        context.Response.ContentType = "application/json";
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
