// Stand-in for UnityEngine.Events (UnityEngine.CoreModule): UnityAction delegates and UnityEvent listener lists, with the
// persistent calls a prefab holds (an inspector's target object and method, called before the runtime listeners).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // runtime listeners are not serialized: a clone starts with none, as in Unity
        [NonSerialized] List<Delegate> m_Calls;

        protected void Add(Delegate call) { if (call != null) (m_Calls ?? (m_Calls = new List<Delegate>())).Add(call); }
        protected void Remove(Delegate call) { int i = m_Calls == null ? -1 : m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
        public void RemoveAllListeners() { m_Calls?.Clear(); }
        protected Delegate[] Snapshot() { return m_Calls == null ? new Delegate[0] : m_Calls.ToArray(); }

        [Serializable]
        class PersistentCall { public Object m_Target; public string m_MethodName; public string m_Argument; }
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string method, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method, m_Argument = argument });
        }

        // The persistent calls: the method of that name on the target (a GameObject's scripts), with its set argument or the event's.
        protected void InvokePersistent(object[] dynamicArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                GameObject go = call.m_Target as GameObject;
                foreach (Component c in go != null ? go.m_Components.ToArray() : new[] { (Component)call.m_Target })
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                    MethodInfo mi = (call.m_Argument != null || dynamicArgs != null ? EngineLoop.FindMethod(mb.GetType(), call.m_MethodName, 1) : null) ?? EngineLoop.FindMethod(mb.GetType(), call.m_MethodName);
                    if (mi == null) continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    object[] args = ps.Length == 0 ? null : call.m_Argument == null ? dynamicArgs
                        : new[] { ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, call.m_Argument) : Convert.ChangeType(call.m_Argument, ps[0].ParameterType, CultureInfo.InvariantCulture) };
                    try { mi.Invoke(mb, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                    break;
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(null); foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
}
