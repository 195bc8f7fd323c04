// Stand-in for UniRx.MainThreadDispatcher (UniRx library): a hidden object kept across scenes whose
// Update runs the main-thread schedulers' due work and the per-frame observers (EveryUpdate, TimerFrame...).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        sealed class FrameAction : IDisposable
        {
            public Action Run;
            public bool Removed;
            public void Dispose() { Removed = true; }
        }

        static readonly List<FrameAction> updates = new List<FrameAction>();
        static readonly List<FrameAction> lateUpdates = new List<FrameAction>();

        public static void Initialize()
        {
            if (instance != null) return;
            var go = new GameObject("MainThreadDispatcher");
            instance = go.AddComponent<MainThreadDispatcher>();
            DontDestroyOnLoad(go);
        }

        // Runs `action` in every Update from the next one on, until the returned handle is disposed.
        internal static IDisposable OnEveryUpdate(Action action) { return Register(updates, action); }

        internal static IDisposable OnEveryLateUpdate(Action action) { return Register(lateUpdates, action); }

        // Runs `action` once, in the frameCount-th Update from now (0 or 1: the next one).
        internal static IDisposable AfterFrames(int frameCount, Action action)
        {
            int left = Math.Max(1, frameCount);
            IDisposable handle = null;
            handle = OnEveryUpdate(() =>
            {
                if (--left > 0) return;
                handle.Dispose();
                action();
            });
            return handle;
        }

        static IDisposable Register(List<FrameAction> list, Action action)
        {
            Initialize();
            var f = new FrameAction { Run = action };
            list.Add(f);
            return f;
        }

        static void Run(List<FrameAction> list)
        {
            var snapshot = list.ToArray();
            foreach (var f in snapshot)
                if (!f.Removed) RunLogged(f.Run);
            list.RemoveAll(f => f.Removed);
        }

        // As in Unity, an exception in one piece of work is logged and does not stop the others.
        internal static void RunLogged(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        void Awake()
        {
            if (instance != null && instance != this) { Destroy(gameObject); return; }
            instance = this;
        }

        void Update()
        {
            if (instance != this) return;
            Scheduler.RunDue();
            Run(updates);
        }

        void LateUpdate()
        {
            if (instance != this) return;
            Run(lateUpdates);
        }

        // Destroyed only when the engine shuts down (EngineLoop.Reset): the pending work goes with it.
        void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            updates.Clear();
            lateUpdates.Clear();
            Scheduler.Clear();
        }
    }
}
