// Stand-in for the UnityEngine.UI layout groups and LayoutRebuilder: places the active child rects in a row, a column or a grid
// (from the upper left; children keep their own size, the grid gives them cellSize), each frame and on ForceRebuildLayoutImmediate.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        protected RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> ActiveChildren()
        {
            List<RectTransform> r = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform c = transform.GetChild(i) as RectTransform;
                if (c != null && c.gameObject.activeInHierarchy) r.Add(c);
            }
            return r;
        }

        // puts the child at pos (from the parent's top/left edge) along an axis, optionally with a size, anchored to the upper left
        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size = -1f)
        {
            rect.anchorMin = new Vector2(0f, 1f);
            rect.anchorMax = new Vector2(0f, 1f);
            Vector2 sd = rect.sizeDelta;
            if (size >= 0f) { sd[axis] = size; rect.sizeDelta = sd; }
            Vector2 ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + sd[axis] * rect.pivot[axis] : -pos - sd[axis] * (1f - rect.pivot[axis]);
            rect.anchoredPosition = ap;
        }

        internal abstract void SetLayout();

        protected virtual void LateUpdate() { SetLayout(); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        protected void SetChildren(int axis)
        {
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            float cross = axis == 0 ? m_Padding.top : m_Padding.left;
            foreach (RectTransform child in ActiveChildren())
            {
                SetChildAlongAxis(child, 1 - axis, cross);
                SetChildAlongAxis(child, axis, pos);
                pos += child.sizeDelta[axis] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout() { SetChildren(0); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void SetLayout() { SetChildren(1); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; } }
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        int Fit(int axis)
        {
            Vector2 size = rectTransform.rect.size;
            float inner = size[axis] - (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            return Mathf.Max(1, Mathf.FloorToInt((inner + m_Spacing[axis] + 0.001f) / (m_CellSize[axis] + m_Spacing[axis])));
        }

        internal override void SetLayout()
        {
            List<RectTransform> children = ActiveChildren();
            int n = children.Count;
            if (n == 0) return;
            int cellsX, cellsY;
            if (m_Constraint == Constraint.FixedColumnCount) { cellsX = m_ConstraintCount; cellsY = Mathf.CeilToInt(n / (float)cellsX); }
            else if (m_Constraint == Constraint.FixedRowCount) { cellsY = m_ConstraintCount; cellsX = Mathf.CeilToInt(n / (float)cellsY); }
            else { cellsX = Fit(0); cellsY = Fit(1); }
            int perMainAxis = m_StartAxis == Axis.Horizontal ? cellsX : cellsY;
            for (int i = 0; i < n; i++)
            {
                int x = m_StartAxis == Axis.Horizontal ? i % perMainAxis : i / perMainAxis;
                int y = m_StartAxis == Axis.Horizontal ? i / perMainAxis : i % perMainAxis;
                SetChildAlongAxis(children[i], 0, m_Padding.left + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, m_Padding.top + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (LayoutGroup g in layoutRoot.GetComponentsInChildren<LayoutGroup>())
                if (g.isActiveAndEnabled) g.SetLayout();
        }
    }
}
