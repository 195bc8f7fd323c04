// Stands in for iTween (Pixelplacement's tweening script, global namespace): MoveTo, ValueTo, Stop and
// Hash as the game calls them. A tween is an iTween component on the target, stepped by the engine's
// frame loop (Update with Time.deltaTime); the onstart/onupdate/oncomplete callbacks reach the named
// methods of the target's scripts, as SendMessage does.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Hashtable args;
    private bool isMove;
    private Vector3 from;
    private Vector3 to;
    private float time;
    private float delay;
    private Func<float, float> ease;
    private float elapsed;
    private bool started;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            Destroy(tween);
    }

    private static void Launch(GameObject target, Hashtable args, bool isMove)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.isMove = isMove;
        tween.to = (Vector3)(isMove ? args["position"] : args["to"]);
        if (!isMove)
            tween.from = (Vector3)args["from"];
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.ease = Ease(args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo");
    }

    private static Func<float, float> Ease(string name)
    {
        switch (name.ToLowerInvariant())
        {
            case "linear": return t => t;
            case "easeoutcubic": return t => 1f - (1f - t) * (1f - t) * (1f - t);
            case "easeoutquart": return t => 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
            case "easeoutexpo": return t => t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            default: throw new ArgumentException("iTween: ease type not supported here: " + name);
        }
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        if (!started)
        {
            started = true;
            if (isMove)
                from = transform.position;
            Callback("onstart");
        }
        float t = time <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / time);
        Vector3 value = from + (to - from) * ease(t);
        if (isMove)
            transform.position = value;
        else
            Callback("onupdate", value);
        if (t < 1f)
            return;
        Destroy(this);
        Callback("oncomplete");
    }

    private void Callback(string name, object value = null)
    {
        if (!args.ContainsKey(name))
            return;
        GameObject target = args[name + "target"] as GameObject ?? gameObject;
        object parameter = value ?? args[name + "params"];
        string method = args[name].ToString();
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null)
                continue;
            info.Invoke(script, info.GetParameters().Length == 0 ? null : new[] { parameter });
        }
    }
}
