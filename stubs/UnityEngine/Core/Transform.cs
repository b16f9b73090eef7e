// Stand-in for the Unity engine (Transform, RectTransform), not Unity: only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        public Vector3 localEulerAngles { get => _localRotation.eulerAngles; set => _localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(_localRotation) * (p - localPosition);
            return new Vector3(v.x / _localScale.x, v.y / _localScale.y, v.z / _localScale.z);
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = _go.activeInHierarchy;
            if (_parent != null) { _go._scene = root._go._scene; _parent._children.Remove(this); }
            _parent = p;
            p?._children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z);
            }
            if (was != _go.activeInHierarchy) _go.Propagate(!was);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t._children.Find(c => c._go.name == part)) == null) return null;
            return t;
        }

        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 _sizeDelta = new Vector2(100, 100), _anchoredPosition;

        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 anchoredPosition { get => _anchoredPosition; set => _anchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            // This property can only be written here, while Unity's anchoredPosition3D can also be
            // read.
            set { _anchoredPosition = value; _localPosition.z = value.z; }
        }

        // A component that says so (the root Canvas) makes this rect the screen's.
        bool screenSized => _go._components.Exists(c => c.drivesScreenRect);
        Rect parentRect => _parent is RectTransform p ? p.rect : default;

        public Rect rect
        {
            get
            {
                var size = screenSized ? new Vector2(Screen.width, Screen.height) : Vector2.Scale(parentRect.size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 anchorReference
        {
            get { var pr = parentRect; return pr.min + Vector2.Scale(pr.size, _anchorMin + Vector2.Scale(_anchorMax - _anchorMin, _pivot)); }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (screenSized) return _localPosition;
                var p = anchorReference + _anchoredPosition;
                return new Vector3(p.x, p.y, _localPosition.z);
            }
            set
            {
                _localPosition = value;
                if (!screenSized) _anchoredPosition = (Vector2)value - anchorReference;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            float parent = i == 0 ? parentRect.width : parentRect.height, span = i == 0 ? _anchorMax.x - _anchorMin.x : _anchorMax.y - _anchorMin.y;
            if (i == 0) _sizeDelta.x = size - parent * span; else _sizeDelta.y = size - parent * span;
        }
    }

    public static class RectTransformUtility
    {
        // The screen point's ray (from cam, or straight on in pixels without one) meets the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0), dir = Vector3.forward;
            if (cam != null)
            {
                origin = cam.orthographic ? cam.ScreenToWorldPoint(origin) : cam.transform.position;
                dir = cam.orthographic ? cam.transform.forward : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1)) - origin;
            }
            var normal = rect.forward;
            float d = Vector3.Dot(dir, normal);
            localPoint = Vector2.zero;
            if (Math.Abs(d) < 1e-6f) return false;
            localPoint = rect.InverseTransformPoint(origin + dir * (Vector3.Dot(rect.position - origin, normal) / d));
            return true;
        }
    }
}
