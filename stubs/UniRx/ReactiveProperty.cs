// Stand-in for UniRx.ReactiveProperty (UniRx library): a value that notifies its subscribers when it
// changes; a new subscriber gets the current value first.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

        T value;
        bool disposed;
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public bool HasValue { get { return true; } }

        public T Value
        {
            get { return value; }
            set
            {
                if (comparer.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            if (disposed) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (disposed) { observer.OnCompleted(); return Disposable.Empty; }
            observer.OnNext(value);
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var old = observers.ToArray();
            observers.Clear();
            foreach (var o in old) o.OnCompleted();
        }

        public override string ToString() { return value == null ? "(null)" : value.ToString(); }
    }
}
