// Stand-in for UnityEngine.GameObject: components, activation (runs the life cycle), lookups; prefab templates build missing components on demand.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_Template;       // prefab asset or clone under construction: not in the live scene
        [NonSerialized] internal bool m_PrefabAsset;    // built by Resources from a script: GetComponent<T>() adds a missing T
        [NonSerialized] internal bool m_BuildOnDemand;  // a blank prefab or GameObject field object (and its clones): the same
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] internal int m_Layer;
        [NonSerialized] internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            m_Name = name;
            m_Template = template;
            RectTransform t = new RectTransform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!template) EngineLoop.RegisterObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Template || m_Destroyed) return false;
                for (Transform t = transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        internal bool ActiveForSearch
        {
            get
            {
                for (Transform t = transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public int layer { get => m_Layer; set => m_Layer = value; }
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => m_Tag == t;
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) EngineLoop.ActivationChanged(this, now);
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: not a component type: " + componentType);
            if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            Component c = EngineLoop.CreateComponent(componentType, this);
            m_Components.Add(c);
            if (!m_Template)
            {
                EngineLoop.RegisterComponent(c);
                if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Activate(mb);
            }
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            if ((m_BuildOnDemand || m_PrefabAsset) && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !HoldsOtherScript(type))
                return PrefabBuilder.AddBuilt(this, type);
            return null;
        }
        // A screen's script (a ...Window, ...Panel or ...Popup) is the root of its own prefab, never a part built onto another object.
        bool HoldsOtherScript(Type type)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type) || Cloner.IsEngineType(type) || !(type.Name.EndsWith("Window") || type.Name.EndsWith("Panel") || type.Name.EndsWith("Popup"))) return false;
            foreach (Component c in m_Components) if (c is MonoBehaviour && !Cloner.IsEngineType(c.GetType())) return true;
            return false;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public Component[] GetComponents(Type type) { List<Component> r = new List<Component>(); Collect(type, false, true, r); return r.ToArray(); }
        public T[] GetComponents<T>() { List<T> r = new List<T>(); GetComponents(r); return r.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); List<Component> r = new List<Component>(); Collect(typeof(T), false, true, r); foreach (Component c in r) results.Add((T)(object)c); }

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            Collect(type, true, includeInactive, r, true);
            if (r.Count == 0 && m_BuildOnDemand && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return PrefabBuilder.AddBuilt(this, type);   // a blank object: what is asked of it is built there
            return r.Count > 0 ? r[0] : null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { List<Component> r = new List<Component>(); Collect(type, true, includeInactive, r); return r.ToArray(); }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> r = new List<T>(); GetComponentsInChildren(includeInactive, r); return r.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            List<Component> r = new List<Component>();
            Collect(typeof(T), true, includeInactive, r);
            foreach (Component c in r) results.Add((T)(object)c);
        }
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!includeInactive && !g.ActiveForSearch) continue;
                foreach (Component c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T), false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> r = new List<T>();
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.ActiveForSearch) continue;
                foreach (Component c in t.m_GameObject.m_Components) if (!c.m_Destroyed && c is T x) r.Add(x);
            }
            return r.ToArray();
        }

        internal void Collect(Type type, bool deep, bool includeInactive, List<Component> into, bool firstOnly = false)
        {
            if (m_Destroyed || (!includeInactive && !ActiveForSearch)) return;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (firstOnly) return; }
            if (!deep) return;
            foreach (Transform ch in transform.m_Children.ToArray())
            {
                ch.m_GameObject.Collect(type, true, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject g in EngineLoop.LiveObjects())
            {
                if (!g.activeInHierarchy || g.m_Name != parts[parts.Length - 1]) continue;
                Transform t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = (object)t != null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok && (!rooted || (object)t.m_Parent == null)) return g;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in EngineLoop.LiveObjects()) if (g.activeInHierarchy && g.m_Tag == tag) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject g in EngineLoop.LiveObjects()) if (g.activeInHierarchy && g.m_Tag == tag) r.Add(g);
            return r.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) any |= EngineLoop.InvokeByName(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<Component> all = new List<Component>();
            Collect(typeof(MonoBehaviour), true, false, all);
            bool any = false;
            foreach (Component c in all) any |= EngineLoop.InvokeByName((MonoBehaviour)c, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
