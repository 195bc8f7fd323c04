// Host side of the engine stand-in (not Unity API): the frame loop that the Player and tests drive, the live object registry and the MonoBehaviour life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Action> s_Posted = new List<Action>();
        internal static bool s_PastEndOfFrame = true;
        static string s_ResourcesRoot;

        class InvokeEntry { public MonoBehaviour mb; public string method; public float time, repeat; }

        public static string ResourcesRoot
        {
            get { return s_ResourcesRoot ?? (s_ResourcesRoot = FindResources(AppContext.BaseDirectory) ?? FindResources(Directory.GetCurrentDirectory())); }
            set { s_ResourcesRoot = value; }
        }
        static string FindResources(string dir)
        {
            for (DirectoryInfo d = dir == null ? null : new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "002_TableUtils", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            s_PastEndOfFrame = false;
            Action[] posted = s_Posted.ToArray();
            s_Posted.Clear();
            foreach (Action a in posted)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            RunStarts();
            ForEachBehaviour("Update");
            RunInvokes();
            RunCoroutines(false);
            RunStarts();
            ForEachBehaviour("LateUpdate");
            ForEachBehaviour("OnGUI");
            s_PastEndOfFrame = true;
            RunCoroutines(true);
            RunDestroys();
        }

        public static void Advance(float seconds)
        {
            const float frame = 1f / 30f;
            double left = seconds;
            while (left > 1e-6) { float dt = (float)Math.Min(frame, left); Step(dt); left -= dt; }
        }

        public static void Reset()
        {
            foreach (GameObject g in s_Objects.ToArray())
                if (!g.m_Destroyed && (object)g.transform.m_Parent == null) DestroyNow(g);
            foreach (GameObject g in s_Objects.ToArray()) DestroyNow(g);
            s_Objects.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear(); s_Posted.Clear();
            PrefabBuilder.Clear();
            Time.ResetAll();
            s_PastEndOfFrame = true;
        }

        // Runs an engine callback (store, async answers) at the start of the next frame.
        internal static void Post(Action a) { s_Posted.Add(a); }

        // ---- registry
        internal static void RegisterObject(GameObject g) { s_Objects.Add(g); }
        internal static void RegisterComponent(Component c) { if (c is MonoBehaviour mb) s_Behaviours.Add(mb); }
        internal static List<GameObject> LiveObjects() { List<GameObject> r = new List<GameObject>(s_Objects.Count); foreach (GameObject g in s_Objects) if (!g.m_Destroyed) r.Add(g); return r; }
        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject g in s_Objects)
            {
                if ((object)g.transform.m_Parent != null) continue;
                if (ReferenceEquals(g.transform, t)) return i;
                i++;
            }
            return 0;
        }
        internal static IEnumerable<Object> FindLive(Type type, bool first)
        {
            foreach (GameObject g in LiveObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            ConstructorInfo ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ci == null) throw new ArgumentException(type + " has no parameterless constructor");
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go;
            try { ci.Invoke(c, null); }
            catch (TargetInvocationException e) { throw e.InnerException; }
            return c;
        }

        // ---- life cycle
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            if (!s_Methods.TryGetValue(type, out Dictionary<string, MethodInfo> map)) s_Methods[type] = map = new Dictionary<string, MethodInfo>();
            string key = args == 0 ? name : name + "/" + args;
            if (map.TryGetValue(key, out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) { mi = m; break; }
            return map[key] = mi;
        }
        static object Invoke(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo mi = FindMethod(mb.GetType(), name);
            if (mi == null) return;
            object r = Invoke(mb, mi, null);
            if (r is IEnumerator e && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Coroutine.Start(mb, e, name);
        }
        internal static object CallByName(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo mi = (arg != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name) ?? FindMethod(mb.GetType(), name, 1);
            if (mi == null) return null;
            return Invoke(mb, mi, mi.GetParameters().Length == 1 ? new[] { arg } : null);
        }
        internal static bool InvokeByName(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo mi = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name);
            if (mi == null) return false;
            Invoke(mb, mi, mi.GetParameters().Length == 1 ? new[] { arg } : null);
            return true;
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Call(mb, "OnEnable");
            }
        }
        internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (stopCoroutines) mb.StopAllCoroutines();
        }
        internal static void ActivationChanged(GameObject go, bool now)
        {
            if (now) ActivateTree(go); else DeactivateTree(go);
        }
        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Activate(mb);
            foreach (Transform ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) ActivateTree(ch.m_GameObject);
        }
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Deactivate(mb, true);
            foreach (Transform ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) DeactivateTree(ch.m_GameObject);
        }

        internal static void QueueDestroy(Object obj, float time) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                obj.m_DestroyPending = false;
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, true);
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, false);
            foreach (Transform ch in go.transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }
        static void DestroyBehaviour(MonoBehaviour mb, bool disable)
        {
            if (mb.m_Destroyed) return;
            if (disable) Deactivate(mb, true);
            mb.StopAllCoroutines();
            if (mb.m_Awoken) Call(mb, "OnDestroy");
            mb.m_Destroyed = true;
            s_Behaviours.Remove(mb);
            s_StartQueue.Remove(mb);
            CancelInvoke(mb, null);
        }

        // ---- frame phases
        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }
        static void ForEachBehaviour(string method)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || !mb.isActiveAndEnabled) continue;
                MethodInfo mi = FindMethod(mb.GetType(), method);
                if (mi != null) Invoke(mb, mi, null);
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.Ready(endOfFrame)) c.Resume();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                s_Destroys.RemoveAll(kv => { if (kv.Value <= Time.time) { due.Add(kv.Key); return true; } return false; });
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (FindMethod(mb.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            s_Invokes.Add(new InvokeEntry { mb = mb, method = method, time = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { s_Invokes.RemoveAll(e => ReferenceEquals(e.mb, mb) && (method == null || e.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_Invokes.Exists(e => ReferenceEquals(e.mb, mb) && (method == null || e.method == method));
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.mb.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.time || !s_Invokes.Contains(e)) continue;
                if (e.repeat > 0f) e.time += e.repeat; else s_Invokes.Remove(e);
                Call(e.mb, e.method);
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        static float s_TimeScale = 1f;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }
        internal static void ResetAll()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
