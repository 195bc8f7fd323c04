// Stand-in for UniRx's Unity operators (UniRx library): TakeUntilDestroy/Disable and RepeatUntilDestroy,
// tied to a GameObject's life cycle through the UniRx.Triggers components.
using System;
using UniRx.Triggers;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return new TakeUntilObservable<T>(source, target.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return new TakeUntilObservable<T>(source, target.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return new TakeUntilObservable<T>(source, target.OnDisableAsObservable());
        }

        // Rx's TakeUntil loses an exception that a subscriber throws while subscribing (to a source that answers at
        // once, as a ReactiveProperty does). UniRx lets it reach the caller, whose frame Unity then logs; so does this.
        sealed class TakeUntilObservable<T> : IObservable<T>
        {
            readonly IObservable<T> source;
            readonly IObservable<Unit> other;

            internal TakeUntilObservable(IObservable<T> source, IObservable<Unit> other) { this.source = source; this.other = other; }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                var subscription = new CompositeDisposable();
                bool stopped = false;
                Action<Action> stop = end => { if (stopped) return; stopped = true; subscription.Dispose(); end(); };
                subscription.Add(other.Subscribe(Observer.Create<Unit>(_ => stop(observer.OnCompleted), e => stop(() => observer.OnError(e)), ObservableExtensions.Nop)));
                try
                {
                    subscription.Add(source.Subscribe(Observer.Create<T>(value => { if (!stopped) observer.OnNext(value); }, e => stop(() => observer.OnError(e)), () => stop(observer.OnCompleted))));
                }
                catch
                {
                    subscription.Dispose();
                    throw;
                }
                return subscription;
            }
        }

        // Subscribes again each time the source completes, until the target is destroyed; a source that
        // completes at once is subscribed again in the next frame, not in a loop.
        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return RepeatUntilDestroy(source, target == null ? null : target.gameObject);
        }

        public static IObservable<T> RepeatUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            var repeated = Rx.Create<T>(observer =>
            {
                var current = new SerialDisposable();
                Action subscribe = null;
                subscribe = () =>
                {
                    bool subscribing = true, completedAtOnce = false;
                    current.Disposable = source.Subscribe(observer.OnNext, observer.OnError, () =>
                    {
                        if (current.IsDisposed) return;
                        if (subscribing) completedAtOnce = true;
                        else subscribe();
                    });
                    subscribing = false;
                    if (completedAtOnce) current.Disposable = MainThreadDispatcher.AfterFrames(1, subscribe);
                };
                subscribe();
                return current;
            });
            return Rx.TakeUntil(repeated, target.OnDestroyAsObservable());
        }
    }
}
