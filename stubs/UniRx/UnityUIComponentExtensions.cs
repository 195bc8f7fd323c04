// Stand-in for UniRx's UnityEvent and uGUI extensions (UniRx library): UnityEvent.AsObservable,
// OnClickAsObservable, OnValueChangedAsObservable (sends the current value first), SubscribeToText.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
        }

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return Rx.Create<T>(observer =>
            {
                UnityAction<T> handler = observer.OnNext;
                unityEvent.AddListener(handler);
                return Disposable.Create(() => unityEvent.RemoveListener(handler));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
        {
            return source.Subscribe(x => text.text = selector(x));
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return CurrentThenChanges(() => toggle.isOn, toggle.onValueChanged);
        }

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
        {
            return CurrentThenChanges(() => slider.value, slider.onValueChanged);
        }

        public static IObservable<Vector2> OnValueChangedAsObservable(this ScrollRect scrollRect)
        {
            return CurrentThenChanges(() => scrollRect.normalizedPosition, scrollRect.onValueChanged);
        }

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
        {
            return CurrentThenChanges(() => inputField.text, inputField.onValueChanged);
        }

        public static IObservable<string> OnEndEditAsObservable(this InputField inputField)
        {
            return inputField.onEndEdit.AsObservable();
        }

        static IObservable<T> CurrentThenChanges<T>(Func<T> current, UnityEvent<T> changed)
        {
            return Rx.Create<T>(observer =>
            {
                observer.OnNext(current());
                return changed.AsObservable().Subscribe(observer);
            });
        }
    }
}
