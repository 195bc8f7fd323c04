// Stand-in for UniRx's main-thread schedulers (UniRx library): the default one and MainThreadIgnoreTimeScale run
// their work from the hidden dispatcher's Update, on the engine's frame clock (UnityEngine.Time).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
    }

    public static class Scheduler
    {
        static MainThreadScheduler mainThread, ignoreTimeScale;

        public static IScheduler MainThreadIgnoreTimeScale { get { return IgnoreTimeScaleCore; } }

        internal static MainThreadScheduler MainThreadCore
        {
            get { return mainThread ?? (mainThread = new MainThreadScheduler(false)); }
        }

        internal static MainThreadScheduler IgnoreTimeScaleCore
        {
            get { return ignoreTimeScale ?? (ignoreTimeScale = new MainThreadScheduler(true)); }
        }

        internal static System.Reactive.Concurrency.IScheduler ToRx(IScheduler scheduler)
        {
            return scheduler as System.Reactive.Concurrency.IScheduler ?? MainThreadCore;
        }

        internal static void Clear()
        {
            mainThread = null;
            ignoreTimeScale = null;
        }

        internal static void RunDue()
        {
            if (mainThread != null) mainThread.RunDue();
            if (ignoreTimeScale != null) ignoreTimeScale.RunDue();
        }
    }

    // A frame-driven scheduler: work waits in a queue until the clock reaches its due time and runs in
    // the next dispatcher Update (never inline, never on another thread).
    internal sealed class MainThreadScheduler : IScheduler, System.Reactive.Concurrency.IScheduler,
        ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        // Time is kept in float seconds by the engine; this absorbs their rounding when comparing due times.
        const double Epsilon = 1e-4;
        static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        sealed class Work : IDisposable
        {
            public double Due;
            public long Seq;
            public Action Run;
            public bool Cancelled;
            public void Dispose() { Cancelled = true; }
        }

        readonly bool ignoreTimeScale;
        readonly List<Work> queue = new List<Work>();
        long seq;

        public MainThreadScheduler(bool ignoreTimeScale) { this.ignoreTimeScale = ignoreTimeScale; }

        double Clock { get { return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; } }

        public DateTimeOffset Now { get { return Origin + TimeSpan.FromSeconds(Clock); } }

        Work Enqueue(Work w, double due)
        {
            MainThreadDispatcher.Initialize();
            w.Due = due;
            w.Seq = seq++;
            queue.Add(w);
            return w;
        }

        IDisposable Enqueue(double due, Action run) { return Enqueue(new Work { Run = run }, due); }

        internal void RunDue()
        {
            double now = Clock + Epsilon;
            long limit = seq;
            var due = new List<Work>();
            queue.RemoveAll(w =>
            {
                if (w.Cancelled) return true;
                if (w.Seq >= limit || w.Due > now) return false;
                due.Add(w);
                return true;
            });
            due.Sort((a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Seq.CompareTo(b.Seq));
            foreach (var w in due)
                if (!w.Cancelled) MainThreadDispatcher.RunLogged(w.Run);
        }

        public IDisposable Schedule(TimeSpan dueTime, Action action)
        {
            return Enqueue(Clock + Math.Max(0, dueTime.TotalSeconds), action);
        }

        public IDisposable Schedule<TState>(TState state, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
        {
            return ScheduleAt(Clock, state, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
        {
            return ScheduleAt(Clock + Math.Max(0, dueTime.TotalSeconds), state, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
        {
            return ScheduleAt(Math.Max(Clock, (dueTime - Origin).TotalSeconds), state, action);
        }

        IDisposable ScheduleAt<TState>(double due, TState state, Func<System.Reactive.Concurrency.IScheduler, TState, IDisposable> action)
        {
            var inner = new SerialDisposable();
            var work = Enqueue(due, () => inner.Disposable = action(this, state));
            return Disposable.Create(() => { work.Dispose(); inner.Dispose(); });
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            double p = Math.Max(0, period.TotalSeconds);
            var work = new Work();
            work.Run = () =>
            {
                state = action(state);
                if (!work.Cancelled) Enqueue(work, work.Due + p);
            };
            return Enqueue(work, Clock + p);
        }

        public IStopwatch StartStopwatch() { return new Stopwatch(this); }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider) ? this : null;
        }

        sealed class Stopwatch : IStopwatch
        {
            readonly MainThreadScheduler owner;
            readonly double start;
            public Stopwatch(MainThreadScheduler owner) { this.owner = owner; start = owner.Clock; }
            public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(owner.Clock - start); } }
        }
    }
}
