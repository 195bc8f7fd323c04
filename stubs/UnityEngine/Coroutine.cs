// Stand-in for Unity's coroutines: Coroutine and the yield instructions, stepped by EngineLoop's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        int m_ResumeFrame;
        float m_ResumeTime = float.NegativeInfinity, m_ResumeRealtime = float.NegativeInfinity;
        int m_EndOfFrame = -1;
        Coroutine m_WaitFor;
        AsyncOperation m_WaitOp;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            (owner.m_Coroutines ?? (owner.m_Coroutines = new List<Coroutine>())).Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Resume();
            return c;
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner?.m_Coroutines?.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Done) return false;
            if (endOfFrame) return m_EndOfFrame >= 0 && Time.frameCount >= m_EndOfFrame;
            if (m_EndOfFrame >= 0) return false;
            if (m_WaitFor != null) return m_WaitFor.m_Done;
            if (m_WaitOp != null) return m_WaitOp.isDone;
            return Time.frameCount >= m_ResumeFrame && Time.time >= m_ResumeTime && Time.unscaledTime >= m_ResumeRealtime;
        }

        internal void Resume()
        {
            m_WaitFor = null; m_WaitOp = null; m_EndOfFrame = -1;
            m_ResumeTime = m_ResumeRealtime = float.NegativeInfinity;
            m_ResumeFrame = Time.frameCount + 1;
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed) { Stop(); return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Stop(); Debug.LogException(e); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) Stop();
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds ws) m_ResumeTime = Time.time + ws.m_Seconds;
                else if (y is WaitForSecondsRealtime wr) m_ResumeRealtime = Time.unscaledTime + wr.waitTime;
                else if (y is WaitForEndOfFrame) m_EndOfFrame = EngineLoop.s_PastEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                else if (y is Coroutine co) { if (!co.m_Done) m_WaitFor = co; }
                else if (y is AsyncOperation op) { if (!op.isDone) m_WaitOp = op; }
                else if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0f) m_End = Time.unscaledTime + waitTime;
                bool wait = Time.unscaledTime < m_End;
                if (!wait) m_End = -1f;
                return wait;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done = true;
        Action<AsyncOperation> m_Completed;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : 0f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
        internal void Complete() { m_Done = true; Action<AsyncOperation> a = m_Completed; m_Completed = null; a?.Invoke(this); }
    }
}
