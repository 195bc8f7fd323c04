// Part of the engine stand-in: prefabs are not written, so a prefab is built from its script: the root holds the
// MonoBehaviour named by the path, and each serialized Component/GameObject field gets a child object holding it.
// Names match without case, as Resources paths do; a prefab variant "Base_<variant>Kind" with no script of its own
// holds the script "Base_Kind", "BaseKind" or "Base" (the longest that fits). [Serializable] structs and arrays the script sizes are filled too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class PrefabBuilder
    {
        const int MaxDepth = 8;
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Type> s_Types;
        static string s_Root;   // the prefab being built: its script's name picks a field's own variant
        static int s_AssemblyCount;

        internal static void Clear() { s_Prefabs.Clear(); Resources.Clear(); }

        internal static GameObject Get(string path)
        {
            if (s_Prefabs.TryGetValue(path, out GameObject go) && go != null) return go;
            int i = path.LastIndexOf('/');
            string leaf = i < 0 ? path : path.Substring(i + 1);
            go = new GameObject(leaf, true) { m_PrefabAsset = true };
            Type type = FindScript(leaf) ?? FindVariantScript(leaf);
            string outer = s_Root;
            s_Root = leaf;
            try { if (type != null) Build(go, type, 0, new HashSet<Type>()); else go.m_BuildOnDemand = true; PrefabFile.Apply(go, path); } finally { s_Root = outer; }
            return s_Prefabs[path] = go;
        }

        // GetComponent<T>() on a prefab (or a clone of a blank one) that lacks T.
        internal static Component AddBuilt(GameObject go, Type type)
        {
            int children = go.transform.m_Children.Count, comps = go.m_Components.Count;
            Component c = Build(go, type, 0, new HashSet<Type>());
            if (go.m_Template) return c;
            List<GameObject> made = new List<GameObject>();
            for (int i = children; i < go.transform.m_Children.Count; i++) Collect(go.transform.m_Children[i].m_GameObject, made);
            List<Component> added = go.m_Components.GetRange(comps, go.m_Components.Count - comps);
            foreach (GameObject g in made) { g.m_Template = false; EngineLoop.RegisterObject(g); }
            foreach (GameObject g in made) foreach (Component x in g.m_Components) EngineLoop.RegisterComponent(x);
            foreach (Component x in added) EngineLoop.RegisterComponent(x);
            if (go.activeInHierarchy)
            {
                foreach (Component x in added) if (x is MonoBehaviour mb) EngineLoop.Activate(mb);
                foreach (GameObject g in made) if ((object)g.transform.m_Parent == go.transform) EngineLoop.ActivateTree(g);
            }
            return c;
        }
        static void Collect(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform t in g.transform.m_Children) Collect(t.m_GameObject, into);
        }

        internal static Type FindScript(string name)
        {
            Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Types == null || (!s_Types.ContainsKey(name) && all.Length != s_AssemblyCount))
            {
                Dictionary<string, Type> map = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                s_AssemblyCount = all.Length;
                foreach (Assembly a in all)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(t)) continue;
                        if (!map.TryGetValue(t.Name, out Type old) || Cloner.IsEngineType(old)) map[t.Name] = t;
                    }
                }
                s_Types = map;
            }
            return s_Types.TryGetValue(name, out Type r) ? r : null;
        }

        // A prefab file's component: built on its object as the script would be.
        internal static Component BuildOn(GameObject go, Type type) => Build(go, type, 1, new HashSet<Type>());

        // A prefab file's "$type": the field's component is built as that type where the old one stood.
        internal static Component Replace(GameObject host, string field, Component old, Type type)
        {
            if (type == null) return old;
            GameObject was = old?.m_GameObject, go;
            if (was != null && was.m_PrefabAsset && (object)was.transform.m_Parent == null) go = new GameObject(was.m_Name, true) { m_PrefabAsset = true };
            else
            {
                go = NewChild(host, was != null ? was.m_Name : field);
                if (was != null && (object)was.transform.m_Parent != null)
                {
                    List<Transform> siblings = was.transform.m_Parent.m_Children;
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                    siblings[siblings.IndexOf(was.transform)] = go.transform;
                    go.transform.m_Parent = was.transform.m_Parent;
                    was.transform.m_Parent = null;
                }
            }
            return Build(go, type, 1, new HashSet<Type>());
        }

        // A prefab file's array of a length: the elements there are kept, new ones built as a field's are.
        internal static Array MakeElements(Type et, string field, GameObject host, int length, IList old)
        {
            Array a = Array.CreateInstance(et, length);
            for (int i = 0; i < length; i++)
            {
                if (old != null && i < old.Count && old[i] != null) { a.SetValue(old[i], i); continue; }
                if (typeof(Object).IsAssignableFrom(et)) { a.SetValue(MakeReference(et, field + i, host, 1, new HashSet<Type>(), false), i); continue; }
                if (et.IsPrimitive || et.IsEnum || et == typeof(string)) { a.SetValue(et == typeof(string) ? "" : Activator.CreateInstance(et), i); continue; }
                object o = Cloner.NewInstance(et);
                Fill(o, IsSerializableStruct(et) ? GroupHost(o, host) : host, 1, new HashSet<Type>());
                a.SetValue(o, i);
            }
            return a;
        }

        static Type FindVariantScript(string leaf)
        {
            int i = leaf.LastIndexOf('_');
            if (i <= 0) return null;
            string head = leaf.Substring(0, i), tail = leaf.Substring(i + 1);
            Type best = null;
            int bestLength = -1;
            foreach (KeyValuePair<string, Type> kv in s_Types)
            {
                if (!kv.Key.StartsWith(head, StringComparison.OrdinalIgnoreCase)) continue;
                string suffix = kv.Key.Substring(head.Length).TrimStart('_');
                if (suffix.Length > bestLength && suffix.Length < tail.Length && tail.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) { best = kv.Value; bestLength = suffix.Length; }
            }
            return best;
        }

        static Component Build(GameObject host, Type type, int depth, HashSet<Type> path)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return host.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && !HasComponent(host, req)) Build(host, req, depth, path);
            Component c = EngineLoop.CreateComponent(type, host);
            host.m_Components.Add(c);
            path.Add(type);
            Fill(c, host, depth, path);
            path.Remove(type);
            return c;
        }
        static bool HasComponent(GameObject g, Type t) { foreach (Component c in g.m_Components) if (t.IsInstanceOfType(c)) return true; return false; }

        static void Fill(object target, GameObject host, int depth, HashSet<Type> path)
        {
            foreach (FieldInfo f in Cloner.Fields(target.GetType()))
            {
                if (Cloner.IsEngineType(f.DeclaringType) && !Cloner.IsSerialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (v != null) continue;
                    Object made = MakeReference(ft, f.Name, host, depth, path, Cloner.IsEngineType(f.DeclaringType));
                    if (made != null) f.SetValue(target, made);
                }
                else if (v is Array arr && depth < MaxDepth) // an array the script sizes: its elements are serialized too
                {
                    Type et = ft.GetElementType();
                    for (int i = 0; i < arr.Length; i++)
                    {
                        object e = arr.GetValue(i);
                        if (typeof(Object).IsAssignableFrom(et)) { if (e == null) arr.SetValue(MakeReference(et, f.Name + i, host, depth, path, false), i); }
                        else if (IsSerializableStruct(et)) { Fill(e, host, depth + 1, path); arr.SetValue(e, i); }
                    }
                }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && !Cloner.IsEngineType(ft) && depth < MaxDepth)
                {
                    Fill(v, GroupHost(v, host), depth + 1, path); // a [Serializable] struct: its references are filled too
                    f.SetValue(target, v);
                }
                else if (v == null)
                {
                    if (ft == typeof(string)) f.SetValue(target, "");
                    else if (ft == typeof(Sprite[]) && !Cloner.IsEngineType(f.DeclaringType)) f.SetValue(target, BlankArt(f.Name));
                    else if (ft.IsArray) f.SetValue(target, MakeArray(ft.GetElementType(), f.Name, host, depth, path));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
                    else if (!ft.IsValueType && !ft.IsAbstract && depth < MaxDepth && !path.Contains(ft))
                    {
                        object o = Cloner.NewInstance(ft);
                        path.Add(ft);
                        Fill(o, host, depth + 1, path);
                        path.Remove(ft);
                        f.SetValue(target, o);
                    }
                }
            }
        }

        static bool IsSerializableStruct(Type t)
        {
            return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.IsDefined(typeof(SerializableAttribute), false) && !Cloner.IsEngineType(t) && t.Assembly != typeof(object).Assembly;
        }

        // A serialized group of fields (a [Serializable] struct or class of the game).
        static bool IsGroup(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !Cloner.IsEngineType(t) && Cloner.SerializableType(t);

        // A prefab's array holds a set of what it names: three of them, each built as a field would be.
        const int ArrayLength = 3;
        static Array MakeArray(Type et, string field, GameObject host, int depth, HashSet<Type> path)
        {
            bool made = typeof(Object).IsAssignableFrom(et) || (IsGroup(et) && depth < MaxDepth && !path.Contains(et));
            Array a = Array.CreateInstance(et, made ? ArrayLength : 0);
            for (int i = 0; i < a.Length; i++)
            {
                if (typeof(Object).IsAssignableFrom(et))
                {
                    Object element = MakeReference(et, field + i, host, depth, path, false);
                    if (element == null) return Array.CreateInstance(et, 0);   // too deep to build: an empty list, not holes
                    a.SetValue(element, i);
                    continue;
                }
                object o = Cloner.NewInstance(et);
                path.Add(et);
                Fill(o, host, depth + 1, path);
                path.Remove(et);
                a.SetValue(o, i);
            }
            return a;
        }

        static Object MakeReference(Type ft, string field, GameObject host, int depth, HashSet<Type> path, bool engineField)
        {
            string n = field.StartsWith("m_", StringComparison.Ordinal) ? field.Substring(2) : field;
            // A "...Prefab" (or "...PrefabInstance", or "Prefab..." but a container) field names a prefab asset (outside the tree, built on demand); a "Parent..." one an ancestor.
            if ((n.EndsWith("Prefab", StringComparison.Ordinal) || n.EndsWith("PrefabInstance", StringComparison.Ordinal) || (n.StartsWith("Prefab", StringComparison.Ordinal) && !n.EndsWith("Container", StringComparison.Ordinal)))
                && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
            {
                GameObject asset = new GameObject(n, true) { m_PrefabAsset = true, m_BuildOnDemand = true };
                if (ft == typeof(GameObject)) return asset;
                Type own = VariantFor(ft);
                return own.IsAbstract || depth >= MaxDepth || path.Contains(own) ? null : Build(asset, own, depth + 1, path);
            }
            if (n.StartsWith("Parent", StringComparison.Ordinal) && (object)host.transform.m_Parent != null && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                return Build(NewParent(host, n), ft, depth + 1, path);
            if (ft == typeof(GameObject)) { GameObject g = NewChild(host, n); g.m_BuildOnDemand = !engineField; return g; } // a referenced object not written: blank
            if (typeof(Transform).IsAssignableFrom(ft)) return NewChild(host, n).transform;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || depth >= MaxDepth || path.Contains(ft)) return null;
                if (engineField && ft == typeof(UI.ToggleGroup)) return null; // a toggle joins a group only where a prefab puts it in one
                return Build(NewChild(host, n), ft, depth + 1, path);
            }
            if (engineField) return null;
            if (ft == typeof(Sprite)) return Sprite.Blank(n);
            if (ft == typeof(Texture2D) || ft == typeof(Texture)) return new Texture2D(2, 2) { name = n };
            if (ft == typeof(Material)) return new Material((Shader)null) { name = n };
            if (ft == typeof(Font)) return new Font(n);
            return null;
        }

        // A group of fields (a serializable struct) that holds its own "Container" object: the rest is made inside it.
        static GameObject GroupHost(object group, GameObject host)
        {
            FieldInfo f = group.GetType().GetField("Container");
            if (f == null || f.FieldType != typeof(GameObject) || f.GetValue(group) != null) return host;
            GameObject container = NewChild(host, "Container");
            f.SetValue(group, container);
            return container;
        }

        // A list of art the prefab would hold (indexed by the scripts): blank sprites.
        static Sprite[] BlankArt(string name)
        {
            Sprite[] art = new Sprite[16];
            for (int i = 0; i < art.Length; i++) art[i] = Sprite.Blank(name + i);
            return art;
        }

        static GameObject NewParent(GameObject host, string name)
        {
            GameObject g = new GameObject(name, true) { m_PrefabAsset = host.m_PrefabAsset };
            Transform up = host.transform.m_Parent;
            up.m_Children[up.m_Children.IndexOf(host.transform)] = g.transform;
            g.transform.m_Parent = up;
            g.transform.m_Children.Add(host.transform);
            host.transform.m_Parent = g.transform;
            return g;
        }

        // The variant of a prefab field's type named after the referring prefab (TabButton in SummonTemplePanel:
        // TabButtonSummonTemple) when there is one.
        static Type VariantFor(Type ft)
        {
            string stem = s_Root == null ? "" : s_Root.EndsWith("Panel") || s_Root.EndsWith("Popup") ? s_Root.Substring(0, s_Root.Length - 5) : s_Root;
            Type own = FindScript(ft.Name + stem);
            return own != null && ft.IsAssignableFrom(own) ? own : ft;
        }

        internal static GameObject NewChild(GameObject host, string name)
        {
            GameObject g = new GameObject(name, true) { m_PrefabAsset = host.m_PrefabAsset };
            g.transform.m_Parent = host.transform;
            host.transform.m_Children.Add(g.transform);
            return g;
        }
    }
}
