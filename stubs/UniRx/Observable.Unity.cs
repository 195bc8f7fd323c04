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
            return Rx.TakeUntil(source, target.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target)
        {
            return Rx.TakeUntil(source, target.OnDestroyAsObservable());
        }

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return Rx.TakeUntil(source, target.OnDisableAsObservable());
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
