// Stand-in for the Unity engine (Canvas, CanvasGroup and the UI ray cast), not Unity.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        internal static readonly List<Canvas> all = new List<Canvas>();
        RenderMode _renderMode;
        Camera _worldCamera;
        float _planeDistance = 100;
        public int sortingOrder;

        public Canvas() { all.Add(this); }
        public RenderMode renderMode { get => _renderMode; set { _renderMode = value; Fit(); } }
        public Camera worldCamera { get => _worldCamera; set { _worldCamera = value; Fit(); } }

        void Awake()
        {
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
            Fit();
        }

        internal bool isRootCanvas
        {
            get { for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false; return true; }
        }

        internal Camera eventCamera => _renderMode == RenderMode.ScreenSpaceOverlay ? null : _worldCamera;

        // a root screen-space canvas's rect is the screen's; it sits in pixels under Overlay, in the camera's view at planeDistance under Camera
        internal override bool drivesScreenRect => _renderMode != RenderMode.WorldSpace && isRootCanvas;

        internal void Fit()
        {
            if (!drivesScreenRect) return;
            var cam = eventCamera;
            if (cam == null)
            {
                transform.rotation = Quaternion.identity;
                transform.localScale = Vector3.one;
                transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                return;
            }
            float h = cam.orthographic ? cam.orthographicSize * 2 : 2 * _planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float s = h / Screen.height;
            transform.rotation = cam.transform.rotation;
            transform.localScale = new Vector3(s, s, s);
            transform.position = cam.transform.position + cam.transform.forward * _planeDistance;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    // the active UI under the canvases, in draw order: canvases by sortingOrder (Overlay above the others), then depth first
    internal static class UIWorld
    {
        internal class Clip { public RectTransform rect; public Clip up; }
        internal struct Node { public Transform tf; public Camera cam; public long key; public bool blocks; public Clip clip; }

        /// <summary>
        /// Canvases are put in order only by overlay or not, then sortingOrder, then the order they
        /// were created in, since the sort falls back to walk order. Unlike Unity, camera depth and
        /// plane distance never order two camera or world canvases.
        /// </summary>
        internal static List<Node> DrawOrder()
        {
            var nodes = new List<Node>();
            Canvas.all.RemoveAll(c => c == null);
            foreach (var c in Canvas.all.ToArray())
                if (c.isActiveAndEnabled && c.isRootCanvas)
                {
                    c.Fit();
                    Walk(c.transform, c.eventCamera, c.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0, c.sortingOrder, true, null, nodes);
                }
            var seq = new Dictionary<Transform, int>();
            for (int i = 0; i < nodes.Count; i++) seq[nodes[i].tf] = i;
            nodes.Sort((a, b) => a.key != b.key ? a.key.CompareTo(b.key) : seq[a.tf].CompareTo(seq[b.tf]));
            return nodes;
        }

        static void Walk(Transform tf, Camera cam, int layer, int order, bool blocks, Clip clip, List<Node> nodes)
        {
            if (!tf.gameObject.activeInHierarchy) return;
            var group = tf.GetComponent<CanvasGroup>();
            if (group != null && group.enabled) blocks = (blocks || group.ignoreParentGroups) && group.blocksRaycasts;
            nodes.Add(new Node { tf = tf, cam = cam, key = ((long)layer << 32) + order + int.MaxValue / 2, blocks = blocks, clip = clip });
            if (tf is RectTransform rt && (Enabled(tf.GetComponent<Mask>()) || Enabled(tf.GetComponent<RectMask2D>())))
                clip = new Clip { rect = rt, up = clip };
            for (int i = 0; i < tf.childCount; i++) Walk(tf.GetChild(i), cam, layer, order, blocks, clip, nodes);
        }

        static bool Enabled(Behaviour b) { return b != null && b.enabled; }

        internal static GameObject Raycast(Vector2 screen)
        {
            var nodes = DrawOrder();
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                var n = nodes[i];
                var g = n.tf.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || !n.blocks || !Contains(g.rectTransform, screen, n.cam)) continue;
                bool clipped = false;
                for (var c = n.clip; c != null; c = c.up) clipped |= !Contains(c.rect, screen, n.cam);
                if (clipped || (g is Image img && !img.IsRaycastLocationValid(screen, n.cam))) continue;
                return g.gameObject;
            }
            return null;
        }

        static Vector2 ToScreen(Vector3 world, Camera cam) { return cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world); }

        internal static bool Contains(RectTransform rt, Vector2 p, Camera cam)
        {
            var r = rt.rect;
            var q = new[] { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) };
            for (int i = 0; i < 4; i++) q[i] = ToScreen(rt.TransformPoint(q[i]), cam);
            int sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = q[i], b = q[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                int s = cross > 1e-4f ? 1 : cross < -1e-4f ? -1 : 0;
                if (s != 0 && sign != 0 && s != sign) return false;
                if (s != 0) sign = s;
            }
            return sign != 0; // a rect with no area (all corners on a line) contains no point
        }

        // StandIn.TapNode and the host: the topmost active UI node named so, or ending with the path a/b/c
        internal static Node? Find(string nameOrPath)
        {
            var names = nameOrPath.Split('/');
            var nodes = DrawOrder();
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                var t = nodes[i].tf;
                int k = names.Length - 1;
                for (var p = t; k >= 0 && p != null && p.name == names[k]; p = p.parent) k--;
                if (k < 0 && t is RectTransform) return nodes[i];
            }
            return null;
        }

        // the screen point of a node: its rect's centre, else its position
        internal static Vector2 Centre(Node n) => ToScreen(n.tf is RectTransform rt ? rt.TransformPoint(rt.rect.center) : n.tf.position, n.cam);

        internal static Vector2? NodeCentre(string nameOrPath) => Find(nameOrPath) is Node n ? Centre(n) : null;
    }
}
