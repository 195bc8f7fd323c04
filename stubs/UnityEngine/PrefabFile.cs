// Part of the engine stand-in: what only a prefab holds, applied to a prefab built from its script (PrefabBuilder).
// A prefab file is "<Resources>/<prefab path>.json" ("<Resources>/Prefabs/<prefab path>.json" for a prefab loaded by a path
// outside Prefabs/, as "MyPrefabs/MissionEvents/...", whose own .json would be read as its data): an object whose keys are paths of objects inside the prefab
// ("" the root, "A/B" the child B of A; a segment that names no child but a field of the object's scripts follows
// that field, as to a prefab asset it holds, and into an array's element by its index or a [Serializable] group's
// field, as "Packages/0/BuyButton"; an object not there is made blank). Each object's entry holds
// "name", "active", "parent" (a path to move it under), "sibling" (its index among its parent's children) and, by type name, a component (added when missing) with the
// values of its fields or properties. A value is a number, string or bool; "@path" an object of the prefab (or the
// component of the field's type on it); an array (a number: its length, new elements built as the builder builds
// them); an object of field values (a [Serializable] group, or the component a field holds), whose "$type" builds
// the field's component as that type in the same place; for a UnityEvent, a list of {"target","method","argument"}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.Events;

namespace UnityEngine
{
    static class PrefabFile
    {
        internal static void Apply(GameObject root, string path)
        {
            string file = Resources.FindFile((path.StartsWith("Prefabs/", StringComparison.OrdinalIgnoreCase) ? path : "Prefabs/" + path) + ".json");
            if (file == null) return;
            JsonObject doc;
            try { doc = JsonNode.Parse(System.IO.File.ReadAllText(file)) as JsonObject; }
            catch (JsonException e) { Debug.LogError("prefab file " + path + ": " + e.Message); return; }
            if (doc == null) return;
            foreach (KeyValuePair<string, JsonNode> entry in doc)
                ApplyObject(root, Resolve(root, entry.Key, true), entry.Value as JsonObject);
        }

        static void ApplyObject(GameObject root, GameObject go, JsonObject entry)
        {
            if (entry == null) return;
            foreach (KeyValuePair<string, JsonNode> kv in entry)
            {
                switch (kv.Key)
                {
                    case "name": go.m_Name = (string)kv.Value; break;
                    case "active": go.m_ActiveSelf = (bool)kv.Value; break;
                    case "parent": go.transform.SetParent(Resolve(root, (string)kv.Value, true).transform, false); break;
                    case "sibling": go.transform.SetSiblingIndex((int)kv.Value); break;
                    default:
                        Type type = PrefabBuilder.FindScript(kv.Key);
                        if (type == null) { Debug.LogError("prefab file: no component type " + kv.Key); break; }
                        Component c = null;
                        foreach (Component x in go.m_Components) if (type.IsInstanceOfType(x)) { c = x; break; }
                        if (c == null) c = PrefabBuilder.BuildOn(go, type);
                        SetMembers(root, c, kv.Value as JsonObject);
                        break;
                }
            }
        }

        // The object at a path inside the prefab.
        static GameObject Resolve(GameObject root, string path, bool create)
        {
            GameObject go = root;
            if (string.IsNullOrEmpty(path)) return go;
            object group = null;   // a field's array or [Serializable] group that the next segment (an index or a field) goes into
            string[] segments = path.Split('/');
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                GameObject next = null;
                object value = group != null ? Member(group, segment) : null;
                if (group == null) foreach (Transform t in go.transform.m_Children) if (t.m_GameObject.m_Name == segment) { next = t.m_GameObject; break; }
                if (next == null && group == null) value = FieldValue(go, segment);
                if (next == null) next = value as GameObject ?? (value as Component)?.m_GameObject;
                group = next == null && i < segments.Length - 1 && (value is IList || value != null && !(value is Object) && !(value is string) && !value.GetType().IsPrimitive) ? value : null;
                if (group != null) continue;
                if (next == null)
                {
                    if (!create) return null;
                    next = PrefabBuilder.NewChild(go, segment);
                }
                go = next;
            }
            return go;
        }
        static object FieldValue(GameObject go, string name)
        {
            foreach (Component c in go.m_Components)
            {
                FieldInfo f = FindField(c.GetType(), name);
                object v = f?.GetValue(c);
                if (v != null) return v;
            }
            return null;
        }
        static object Member(object group, string name)
        {
            if (group is IList list) return int.TryParse(name, out int i) && i >= 0 && i < list.Count ? list[i] : null;
            return FindField(group.GetType(), name)?.GetValue(group);
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static void SetMembers(GameObject root, object target, JsonObject values)
        {
            if (values == null) return;
            GameObject host = (target as Component)?.m_GameObject;
            foreach (KeyValuePair<string, JsonNode> kv in values)
            {
                if (kv.Key == "$type") continue;
                FieldInfo f = FindField(target.GetType(), kv.Key);
                if (f != null) { f.SetValue(target, Convert(root, host, f.FieldType, f.GetValue(target), kv.Key, kv.Value)); continue; }
                PropertyInfo p = target.GetType().GetProperty(kv.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(root, host, p.PropertyType, p.CanRead ? p.GetValue(target) : null, kv.Key, kv.Value)); continue; }
                Debug.LogError("prefab file: " + target.GetType().Name + " has no field " + kv.Key);
            }
        }

        static object Convert(GameObject root, GameObject host, Type type, object current, string field, JsonNode node)
        {
            if (node == null) return null;
            if (typeof(UnityEventBase).IsAssignableFrom(type) && node is JsonArray calls)
            {
                UnityEventBase e = (UnityEventBase)(current ?? Activator.CreateInstance(type));
                foreach (JsonNode call in calls)
                    e.AddPersistentCall(Resolve(root, ((string)call["target"] ?? "@").TrimStart('@'), false), (string)call["method"], call["argument"]?.ToString());
                return e;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (node is JsonObject edit)
                {
                    Object made = current as Object;
                    if (edit["$type"] != null) made = PrefabBuilder.Replace(host, field, made as Component, PrefabBuilder.FindScript((string)edit["$type"]));
                    if (made != null) SetMembers(root, made, edit);
                    return made;
                }
                GameObject go = Resolve(root, ((string)node).TrimStart('@'), false);
                if (go == null || type == typeof(GameObject)) return go;
                if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) return c;
                return type.IsAbstract ? null : PrefabBuilder.BuildOn(go, type);
            }
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                IList old = current as IList;
                int length = node is JsonArray items ? items.Count : (int)node;
                Array made = PrefabBuilder.MakeElements(element, field, host ?? root, length, old);
                if (node is JsonArray list)
                    for (int i = 0; i < length; i++) made.SetValue(Convert(root, host, element, made.GetValue(i), field + i, list[i]), i);
                if (type.IsArray) return made;
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object o in made) l.Add(o);
                return l;
            }
            if (node is JsonObject group)
            {
                object g = current ?? Cloner.NewInstance(type);
                SetMembers(root, g, group);
                return g;
            }
            if (type.IsEnum) return node.GetValueKind() == JsonValueKind.String ? Enum.Parse(type, (string)node) : Enum.ToObject(type, (int)node);
            if (type == typeof(string)) return node.ToString();
            return System.Convert.ChangeType(node.ToString(), type, CultureInfo.InvariantCulture);
        }
    }
}
