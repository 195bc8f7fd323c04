// Stand-in for UniRx's disposables (UniRx library): Disposable.Create/Empty, CompositeDisposable, SerialDisposable.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new AnonymousDisposable(null);

        public static IDisposable Create(Action disposeAction)
        {
            if (disposeAction == null) throw new ArgumentNullException("disposeAction");
            return new AnonymousDisposable(disposeAction);
        }

        sealed class AnonymousDisposable : ICancelable
        {
            Action action;
            public AnonymousDisposable(Action action) { this.action = action; }
            public bool IsDisposed { get { return action == null; } }
            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { items.AddRange(disposables); }

        public bool IsDisposed { get { return disposed; } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (disposed) item.Dispose();
            else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (item == null || !items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        public void Clear()
        {
            var old = items.ToArray();
            items.Clear();
            foreach (var d in old) d.Dispose();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) { return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { return new List<IDisposable>(items).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class SerialDisposable : ICancelable
    {
        IDisposable current;
        bool disposed;

        public bool IsDisposed { get { return disposed; } }

        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                var old = current;
                if (disposed) { if (value != null) value.Dispose(); return; }
                current = value;
                if (old != null) old.Dispose();
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var old = current;
            current = null;
            if (old != null) old.Dispose();
        }
    }
}
