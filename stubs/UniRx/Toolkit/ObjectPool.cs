// Stand-in for UniRx.Toolkit.ObjectPool (UniRx library): keeps returned components inactive for reuse.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> where T : Component
    {
        readonly Queue<T> pool = new Queue<T>();

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance) { instance.gameObject.SetActive(true); }

        protected virtual void OnBeforeReturn(T instance) { instance.gameObject.SetActive(false); }

        public T Rent()
        {
            var instance = pool.Count > 0 ? pool.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (instance == null) throw new ArgumentNullException("instance");
            OnBeforeReturn(instance);
            pool.Enqueue(instance);
        }
    }
}
