// Stand-in for the Unity engine (UnityEngine.UI layout), not Unity: groups place their active children when the layout changes, as a canvas rebuild would.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
        [System.NonSerialized] int _signature, _lastFrame = -2;

        protected RectTransform rectTransform => transform as RectTransform;

        protected virtual void OnEnable() { _signature = 0; }

        // rebuilt when it was off, or its children, their sizes or its own size changed (positions alone do not dirty it)
        protected virtual void LateUpdate()
        {
            bool wasOff = _lastFrame != Time.frameCount - 1;
            _lastFrame = Time.frameCount;
            if (!wasOff && Signature() == _signature) return;
            var children = Children();
            var fitter = GetComponent<ContentSizeFitter>();
            // MinSize and PreferredSize both size the group to its preferred height here, while
            // Unity's MinSize uses the minimum height; horizontal fitting is absent.
            if (fitter != null && fitter.enabled && fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained)
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, PreferredSize(children, 1));
            Place(children);
            _signature = Signature();
        }

        int Signature()
        {
            var h = new System.HashCode();
            h.Add(rectTransform.rect.size);
            foreach (var c in Children()) { h.Add(c); h.Add(c.sizeDelta); }
            h.Add(Settings());
            return h.ToHashCode();
        }

        protected virtual int Settings() { return System.HashCode.Combine(padding.left, padding.right, padding.top, padding.bottom, childAlignment); }

        protected List<RectTransform> Children()
        {
            var list = new List<RectTransform>();
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i) is RectTransform rt && rt.gameObject.activeSelf) list.Add(rt);
            return list;
        }

        internal abstract float PreferredSize(List<RectTransform> children, int axis);
        protected abstract void Place(List<RectTransform> children);

        protected static float Get(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        protected float Alignment(int axis) { return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f; }

        protected float StartOffset(int axis, float requiredWithoutPadding)
        {
            float required = requiredWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            return (axis == 0 ? padding.left : padding.top) + (Get(rectTransform.rect.size, axis) - required) * Alignment(axis);
        }

        // children are anchored top-left; pos is the distance from the group's left/top edge
        protected static void SetChild(RectTransform rt, int axis, float pos, float? size = null)
        {
            rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
            var sd = rt.sizeDelta;
            float s = size ?? Get(sd, axis);
            if (size.HasValue) rt.sizeDelta = axis == 0 ? new Vector2(s, sd.y) : new Vector2(sd.x, s);
            var ap = rt.anchoredPosition;
            rt.anchoredPosition = axis == 0 ? new Vector2(pos + s * rt.pivot.x, ap.y) : new Vector2(ap.x, -pos - s * (1 - rt.pivot.y));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        public bool childControlWidth = true, childControlHeight = true;

        protected abstract bool isVertical { get; }
        protected override int Settings() { return System.HashCode.Combine(base.Settings(), spacing, childForceExpandWidth, childForceExpandHeight, childControlWidth, childControlHeight); }

        // a controlled child has no preferred size here (no layout element or sized art), an uncontrolled one keeps its own
        void Sizes(RectTransform child, int axis, out float preferred, out float flexible)
        {
            preferred = (axis == 0 ? childControlWidth : childControlHeight) ? 0 : Get(child.sizeDelta, axis);
            flexible = (axis == 0 ? childForceExpandWidth : childForceExpandHeight) ? 1 : 0;
        }

        internal override float PreferredSize(List<RectTransform> children, int axis)
        {
            float total = 0;
            bool along = (axis == 1) == isVertical;
            foreach (var c in children)
            {
                Sizes(c, axis, out var p, out _);
                total = along ? total + p : Mathf.Max(total, p);
            }
            if (along && children.Count > 1) total += spacing * (children.Count - 1);
            return total + (axis == 0 ? padding.horizontal : padding.vertical);
        }

        protected override void Place(List<RectTransform> children)
        {
            for (int axis = 0; axis < 2; axis++)
            {
                bool control = axis == 0 ? childControlWidth : childControlHeight;
                float size = Get(rectTransform.rect.size, axis), align = Alignment(axis);
                if ((axis == 1) != isVertical)
                {
                    float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                    foreach (var c in children)
                    {
                        Sizes(c, axis, out var p, out var f);
                        float required = f > 0 ? Mathf.Clamp(inner, p, size) : p;
                        float start = StartOffset(axis, required);
                        if (control) SetChild(c, axis, start, required);
                        else SetChild(c, axis, start + (required - Get(c.sizeDelta, axis)) * align);
                    }
                    continue;
                }
                float totalPreferred = PreferredSize(children, axis), totalFlexible = 0;
                foreach (var c in children) { Sizes(c, axis, out _, out var f); totalFlexible += f; }
                float pos = axis == 0 ? padding.left : padding.top, perFlexible = 0, surplus = size - totalPreferred;
                if (surplus > 0 && totalFlexible == 0) pos = StartOffset(axis, totalPreferred - (axis == 0 ? padding.horizontal : padding.vertical));
                else if (surplus > 0) perFlexible = surplus / totalFlexible;
                foreach (var c in children)
                {
                    Sizes(c, axis, out var p, out var f);
                    float childSize = p + f * perFlexible;
                    if (control) SetChild(c, axis, pos, childSize);
                    else SetChild(c, axis, pos + (childSize - Get(c.sizeDelta, axis)) * align);
                    pos += childSize + spacing;
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical => false; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical => true; }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        protected override int Settings() { return System.HashCode.Combine(base.Settings(), cellSize, spacing, constraint, constraintCount); }

        int Columns(int n, bool forWidth)
        {
            if (constraint == Constraint.FixedColumnCount) return constraintCount;
            if (constraint == Constraint.FixedRowCount) return Mathf.CeilToInt(n / (float)constraintCount - 0.001f);
            if (forWidth) return Mathf.CeilToInt(Mathf.Sqrt(n));
            return Mathf.Max(1, Mathf.FloorToInt((rectTransform.rect.width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        internal override float PreferredSize(List<RectTransform> children, int axis)
        {
            int n = children.Count;
            if (axis == 0) return padding.horizontal + (cellSize.x + spacing.x) * Columns(n, true) - spacing.x;
            int rows = constraint == Constraint.FixedRowCount ? constraintCount : Mathf.CeilToInt(n / (float)Columns(n, false) - 0.001f);
            return padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
        }

        // cells fill rows from the upper left
        protected override void Place(List<RectTransform> children)
        {
            int n = children.Count;
            if (n == 0) return;
            // Cells always start at the upper left and fill rows first, because Unity's
            // startCorner and startAxis settings are absent.
            int columns = Columns(n, false), rowsFit = int.MaxValue;
            if (constraint == Constraint.FixedRowCount) rowsFit = constraintCount;
            else if (constraint == Constraint.Flexible) rowsFit = Mathf.Max(1, Mathf.FloorToInt((rectTransform.rect.height - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
            int countX = Mathf.Clamp(columns, 1, n), countY = Mathf.Clamp(rowsFit, 1, Mathf.CeilToInt(n / (float)columns));
            float startX = StartOffset(0, countX * cellSize.x + (countX - 1) * spacing.x);
            float startY = StartOffset(1, countY * cellSize.y + (countY - 1) * spacing.y);
            for (int i = 0; i < n; i++)
            {
                SetChild(children[i], 0, startX + (cellSize.x + spacing.x) * (i % columns), cellSize.x);
                SetChild(children[i], 1, startY + (cellSize.y + spacing.y) * (i / columns), cellSize.y);
            }
        }
    }

    /// <summary>
    /// On its own this component changes nothing here: only a LayoutGroup on the same object reads
    /// verticalFit, while Unity's fitter resizes its rect without any layout group.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode verticalFit;
    }
}
