// Stand-in for UniRx.Triggers (UniRx library): hidden MonoBehaviours that turn the engine's life-cycle
// messages (OnDestroy, OnEnable/OnDisable, Update, pointer down/up) into observables.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;
        List<IDisposable> disposablesOnDestroy;

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy) { disposable.Dispose(); return; }
            (disposablesOnDestroy ?? (disposablesOnDestroy = new List<IDisposable>())).Add(disposable);
        }

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            if (disposablesOnDestroy != null)
                foreach (var d in disposablesOnDestroy.ToArray()) d.Dispose();
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
        }
    }

    static class TriggerSubject
    {
        public static void Complete<T>(Subject<T> subject)
        {
            if (subject != null) subject.OnCompleted();
        }
    }

    public class ObservableEnableTrigger : MonoBehaviour
    {
        Subject<Unit> onEnable, onDisable;

        void OnEnable() { if (onEnable != null) onEnable.OnNext(Unit.Default); }
        void OnDisable() { if (onDisable != null) onDisable.OnNext(Unit.Default); }

        public IObservable<Unit> OnEnableAsObservable() { return onEnable ?? (onEnable = new Subject<Unit>()); }
        public IObservable<Unit> OnDisableAsObservable() { return onDisable ?? (onDisable = new Subject<Unit>()); }

        void OnDestroy() { TriggerSubject.Complete(onEnable); TriggerSubject.Complete(onDisable); }
    }

    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        void Update() { if (update != null) update.OnNext(Unit.Default); }

        public IObservable<Unit> UpdateAsObservable() { return update ?? (update = new Subject<Unit>()); }

        void OnDestroy() { TriggerSubject.Complete(update); }
    }

    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null) onPointerDown.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerDownAsObservable()
        {
            return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
        }

        void OnDestroy() { TriggerSubject.Complete(onPointerDown); }
    }

    public class ObservablePointerUpTrigger : MonoBehaviour, IPointerUpHandler
    {
        Subject<PointerEventData> onPointerUp;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null) onPointerUp.OnNext(eventData);
        }

        public IObservable<PointerEventData> OnPointerUpAsObservable()
        {
            return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
        }

        void OnDestroy() { TriggerSubject.Complete(onPointerUp); }
    }

    public static class ObservableTriggerExtensions
    {
        internal static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
            return OnDestroyAsObservable(component.gameObject);
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }
    }
}
