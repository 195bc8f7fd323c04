// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system and its selection; the host's input (Click, Drag, Type) is sent as Unity's input module sends it.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { int i = s_Systems.IndexOf(value); if (i > 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); } }
        }

        [SerializeField] int m_DragThreshold = 10;
        [System.NonSerialized] GameObject m_Selected;

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        // Host input: a tap on target (pointer down, up, click on the handlers found up its hierarchy).
        public static bool Click(GameObject target)
        {
            EventSystem es = current;
            PointerEventData data = new PointerEventData(es) { clickCount = 1 };
            if (es != null && es.m_Selected != SelectableOf(target)) es.SetSelectedGameObject(null);
            GameObject down = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = down ?? click;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            return click != null && click == data.pointerPress && ExecuteEvents.Execute(click, data, ExecuteEvents.pointerClickHandler);
        }

        static GameObject SelectableOf(GameObject target)
        {
            for (Transform t = target == null ? null : target.transform; t != null; t = t.parent)
            {
                Selectable s = t.GetComponent<Selectable>();
                if (s != null && s.isActiveAndEnabled) return t.gameObject;
            }
            return null;
        }

        // Host input: drags from one object and drops on another.
        public static void Drag(GameObject from, GameObject to)
        {
            PointerEventData data = new PointerEventData(current);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(from) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(from);
            if (data.pointerDrag == null) return;
            data.dragging = true;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.dropHandler);
            data.dragging = false;
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
        }

        // Host input: focuses the InputField on target, types the keys and leaves it (onEndEdit).
        public static bool Type(GameObject target, string keys)
        {
            InputField field = target == null ? null : target.GetComponentInParent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            if (current != null) current.SetSelectedGameObject(field.gameObject);
            field.ActivateInputField();
            field.TypeKeys(keys);
            field.DeactivateInputField();
            return true;
        }
    }
}
