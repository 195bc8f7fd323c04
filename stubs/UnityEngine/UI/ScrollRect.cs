// Stand-in for UnityEngine.UI.ScrollRect: moves its content inside the viewport (normalized position, velocity with inertia, clamped to the edges) and reports moves through onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] Rect m_PrevContent, m_PrevView;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        // the content's rect in the view's local space (content is a child of the view, as scroll views are built)
        Rect ContentBounds()
        {
            Rect r = m_Content.rect;
            Vector3 p = m_Content.localPosition, s = m_Content.localScale;
            if (m_Content.parent != ViewRect && m_Content.parent != null)
                p = ViewRect.InverseTransformPoint(m_Content.parent.TransformPoint(p));
            return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            Rect c = ContentBounds(), v = ViewRect.rect;
            if (c.size[axis] <= v.size[axis]) return v.min[axis] > c.min[axis] ? 1f : 0f;
            return (v.min[axis] - c.min[axis]) / (c.size[axis] - v.size[axis]);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Rect c = ContentBounds(), v = ViewRect.rect;
            float hidden = c.size[axis] - v.size[axis];
            float offset = v.min[axis] - value * hidden - c.min[axis];
            Vector3 lp = m_Content.localPosition;
            if (Mathf.Abs(offset) > 0.01f) { lp[axis] += offset; m_Content.localPosition = lp; }
        }

        // how far the content must move to have no gap at an edge, per axis
        Vector2 EdgeOffset(Rect c, Rect v)
        {
            Vector2 o = Vector2.zero;
            for (int a = 0; a < 2; a++)
            {
                if ((a == 0 && !m_Horizontal) || (a == 1 && !m_Vertical)) continue;
                if (c.size[a] <= v.size[a]) { o[a] = a == 0 ? v.min[a] - c.min[a] : v.max[a] - c.max[a]; continue; }
                if (c.min[a] > v.min[a]) o[a] = v.min[a] - c.min[a];
                else if (c.max[a] < v.max[a]) o[a] = v.max[a] - c.max[a];
            }
            return o;
        }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero && dt > 0f)
            {
                Vector3 lp = m_Content.localPosition;
                for (int a = 0; a < 2; a++)
                {
                    if ((a == 0 && !m_Horizontal) || (a == 1 && !m_Vertical) || !m_Inertia) { m_Velocity[a] = 0f; continue; }
                    lp[a] += m_Velocity[a] * dt;
                    m_Velocity[a] *= Mathf.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(m_Velocity[a]) < 1f) m_Velocity[a] = 0f;
                }
                m_Content.localPosition = lp;
                Vector2 o = EdgeOffset(ContentBounds(), ViewRect.rect);
                if (o != Vector2.zero)
                {
                    m_Content.localPosition = lp + new Vector3(o.x, o.y, 0f);
                    if (o.x != 0f) m_Velocity.x = 0f;
                    if (o.y != 0f) m_Velocity.y = 0f;
                }
            }
            Rect cr = m_Content.rect, vr = ViewRect.rect;
            if (m_Content.anchoredPosition != m_PrevPosition || cr != m_PrevContent || vr != m_PrevView)
            {
                m_PrevPosition = m_Content.anchoredPosition; m_PrevContent = cr; m_PrevView = vr;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
