// Part of the engine stand-in: Object.Instantiate. Copies a GameObject tree with its components as Unity does
// (serialized fields of scripts, all state of engine components), remapping references inside the copied tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if ((object)src == null)
            {
                Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
                copy.m_InstanceId = Object.NextId();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = CloneTree(src, map, made);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, 0);
            Transform rt = root.transform, st = src.transform;
            if ((object)parent == null || worldStays)
            {
                rt.m_LocalPosition = st.position; rt.m_LocalRotation = st.rotation; rt.m_LocalScale = st.lossyScale;
            }
            if ((object)parent != null) rt.SetParent(parent, worldStays);
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;
            foreach (GameObject g in made)
            {
                g.m_Template = false;
                EngineLoop.RegisterObject(g);
                foreach (Component c in g.m_Components) EngineLoop.RegisterComponent(c);
            }
            if (root.activeInHierarchy) EngineLoop.ActivateTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject dst = new GameObject(src.m_Name, true);
            made.Add(dst);
            dst.m_ActiveSelf = src.m_ActiveSelf; dst.m_Layer = src.m_Layer; dst.m_Tag = src.m_Tag; dst.m_BuildOnDemand = src.m_BuildOnDemand || src.m_PrefabAsset; // a clone of a prefab built from its script builds what is asked of it, as the prefab does
            map[src] = dst;
            Transform s = src.transform, d = dst.transform;
            map[s] = d;
            d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.m_AnchorMin = sr.m_AnchorMin; dr.m_AnchorMax = sr.m_AnchorMax; dr.m_SizeDelta = sr.m_SizeDelta; dr.m_Pivot = sr.m_Pivot;
            }
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component sc = src.m_Components[i];
                if (sc.m_Destroyed) continue;
                Component dc = EngineLoop.CreateComponent(sc.GetType(), dst);
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                dst.m_Components.Add(dc);
                map[sc] = dc;
            }
            foreach (Transform ch in s.m_Children)
            {
                if (ch.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(ch.m_GameObject, map, made);
                cc.transform.m_Parent = d;
                d.m_Children.Add(cc.transform);
            }
            return dst;
        }

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);

        // The fields Unity keeps when it copies or loads an object of this type.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] r)) return r;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsEngineType(t) ? !f.IsNotSerialized : IsSerialized(f)) list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }
        internal static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableElement(t.GetGenericArguments()[0]);
            return SerializableElement(t);
        }
        static bool SerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t.IsArray) return false;
            if (IsEngineType(t)) return true;
            if (t.IsGenericType || t.Assembly == typeof(object).Assembly) return false;
            return t.IsSerializable || Attribute.IsDefined(t, typeof(SerializableAttribute));
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate) return Skip;
            if (depth > 10) return v;
            if (t.IsValueType)
            {
                if (!IsEngineType(t) && SerializableElement(t)) CopyFields(v, v, map, depth + 1); // a struct's references are remapped
                return v;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return Skip;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), map, depth + 1); na.SetValue(ReferenceEquals(e, Skip) ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) { object c = CopyValue(e, map, depth + 1); if (!ReferenceEquals(c, Skip)) nl.Add(c); }
                return nl;
            }
            if (!SerializableElement(t)) return Skip;
            if (!t.IsValueType && map.TryGetValue(v, out object done)) return done;
            object copy = NewInstance(t);
            if (!t.IsValueType) map[v] = copy;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static object NewInstance(Type t)
        {
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ci != null ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
