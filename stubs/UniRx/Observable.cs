// Stand-in for UniRx.Observable (UniRx library): the factories and operators the game calls. The Rx work
// is handed on to System.Reactive; time runs on Scheduler.MainThread and frames on the dispatcher's Update.
using System;
using System.Collections.Generic;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        // ---- factories ----
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return Rx.Create(subscribe);
        }

        public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }

        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, Scheduler.MainThreadCore);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler)
        {
            return Rx.Timer(dueTime, Scheduler.ToRx(scheduler));
        }

        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, Scheduler.MainThreadCore);
        }

        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer => MainThreadDispatcher.OnEveryUpdate(() => observer.OnNext(UnityEngine.Time.frameCount)));
        }

        public static IObservable<long> TimerFrame(int dueTimeFrameCount)
        {
            return Rx.Create<long>(observer => MainThreadDispatcher.AfterFrames(dueTimeFrameCount, () =>
            {
                observer.OnNext(0L);
                observer.OnCompleted();
            }));
        }

        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion,
            Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return Rx.Create<TEventArgs>(observer =>
            {
                var handler = conversion(observer.OnNext);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });
        }

        public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
        {
            return WhenAllCore(sources.ToArray());
        }

        // Waits for every source to complete and sends the last value of each (default if none), in order.
        static IObservable<T[]> WhenAllCore<T>(IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Rx.Return(new T[0]);
            return Rx.Create<T[]>(observer =>
            {
                var values = new T[sources.Length];
                int left = sources.Length;
                bool stopped = false;
                var subscriptions = new CompositeDisposable();
                for (int i = 0; i < sources.Length; i++)
                {
                    int index = i;
                    subscriptions.Add(sources[i].Subscribe(
                        x => values[index] = x,
                        ex => { if (stopped) return; stopped = true; observer.OnError(ex); },
                        () =>
                        {
                            if (stopped || --left > 0) return;
                            stopped = true;
                            observer.OnNext(values);
                            observer.OnCompleted();
                        }));
                }
                return subscriptions;
            });
        }

        // ---- operators ----
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) { return Rx.AsObservable(source); }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) { return Rx.Select(source, _ => Unit.Default); }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) { return Rx.Take(source, count); }

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) { return Rx.Skip(source, count); }

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.TakeUntil(source, other);
        }

        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Rx.SkipUntil(source, other);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) { return Rx.StartWith(source, value); }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, Scheduler.MainThreadCore);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) { return Rx.Do(source, onNext); }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return Rx.Do(source, onNext, onError);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Rx.Do(source, _ => { }, onError);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Rx.Do(source, _ => { }, onCompleted);
        }

        public static IObservable<T> DoOnTerminate<T>(this IObservable<T> source, Action onTerminate)
        {
            return Rx.Do(source, _ => { }, _ => onTerminate(), onTerminate);
        }

        // Runs onCancel when the subscriber disposes its subscription before the source has ended.
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel)
        {
            return Rx.Create<T>(observer =>
            {
                bool ended = false;
                var subscription = source.Subscribe(observer.OnNext,
                    ex => { ended = true; observer.OnError(ex); },
                    () => { ended = true; observer.OnCompleted(); });
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!ended) { ended = true; onCancel(); }
                });
            });
        }

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return Rx.Finally(source, finallyAction);
        }

        // Passes a value on, then ignores the following ones until dueTime has passed on the main-thread clock.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return ThrottleFirstCore(source, action => Scheduler.MainThreadCore.Schedule(dueTime, action));
        }

        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount)
        {
            return ThrottleFirstCore(source, action => MainThreadDispatcher.AfterFrames(frameCount, action));
        }

        static IObservable<T> ThrottleFirstCore<T>(IObservable<T> source, Func<Action, IDisposable> reopenLater)
        {
            return Rx.Create<T>(observer =>
            {
                bool open = true;
                var timer = new SerialDisposable();
                var subscription = source.Subscribe(x =>
                {
                    if (!open) return;
                    open = false;
                    timer.Disposable = reopenLater(() => open = true);
                    observer.OnNext(x);
                }, observer.OnError, observer.OnCompleted);
                return new CompositeDisposable(subscription, timer);
            });
        }

        // Sends the latest value once no new value has come for frameCount frames (and on completion).
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Rx.Create<T>(observer =>
            {
                bool hasValue = false;
                T latest = default(T);
                var timer = new SerialDisposable();
                var subscription = source.Subscribe(x =>
                {
                    hasValue = true;
                    latest = x;
                    timer.Disposable = MainThreadDispatcher.AfterFrames(frameCount, () =>
                    {
                        hasValue = false;
                        observer.OnNext(latest);
                    });
                }, ex => { timer.Dispose(); observer.OnError(ex); }, () =>
                {
                    timer.Dispose();
                    if (hasValue) observer.OnNext(latest);
                    observer.OnCompleted();
                });
                return new CompositeDisposable(subscription, timer);
            });
        }
    }
}
