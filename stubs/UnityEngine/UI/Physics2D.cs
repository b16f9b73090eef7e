// Stand-in for the Unity engine (2D physics queries and trigger messages; 3D types only as declared), not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        static int _serial;
        internal readonly int serial = ++_serial;
        public bool isTrigger;

        public Collider2D() { all.Add(this); }

        internal bool live => this != null && enabled && gameObject.activeInHierarchy;
        public bool OverlapPoint(Vector2 point) { return live && Contains(point); }
        internal virtual List<Vector2[]> WorldPaths() { return new List<Vector2[]>(); }

        protected Vector2[] World(IList<Vector2> local)
        {
            var w = new Vector2[local.Count];
            for (int i = 0; i < w.Length; i++) w[i] = transform.TransformPoint(local[i]);
            return w;
        }

        internal bool Contains(Vector2 p)
        {
            bool inside = false;
            foreach (var path in WorldPaths())
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if (Geo.SegmentDistance(p, path[j], path[i]) < Geo.Eps) return true;
                    if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x) inside = !inside;
                }
            return inside;
        }

        // distance along the ray to the shape's edge, 0 when it starts inside
        internal float RayDistance(Vector2 o, Vector2 d)
        {
            if (Contains(o)) return 0;
            float best = float.PositiveInfinity;
            foreach (var path in WorldPaths())
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 e = path[i] - path[j], w = path[j] - o;
                    float den = Geo.Cross(d, e);
                    if (Mathf.Abs(den) < 1e-9f) continue;
                    float t = Geo.Cross(w, e) / den, u = Geo.Cross(w, d) / den;
                    if (t >= 0 && u >= 0 && u <= 1) best = Mathf.Min(best, t);
                }
            return best;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override List<Vector2[]> WorldPaths() { return new List<Vector2[]> { World(points) }; }
    }

    /// <summary>
    /// Empty here. Unity's Collision2D carries the colliders, contacts and relative velocity.
    /// </summary>
    public class Collision2D { }

    /// <summary>
    /// Only the collider is kept. Unity's hit also carries point, normal, distance and fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    static class Geo
    {
        internal const float Eps = 1e-4f;
        internal static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        internal static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }

        static bool SegmentsMeet(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            return SegmentDistance(c, a, b) < Eps || SegmentDistance(d, a, b) < Eps || SegmentDistance(a, c, d) < Eps || SegmentDistance(b, c, d) < Eps;
        }

        // touching counts as overlapping
        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            List<Vector2[]> pa = a.WorldPaths(), pb = b.WorldPaths();
            foreach (var p in pa)
                foreach (var q in pb)
                    for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                        for (int k = 0, l = q.Length - 1; k < q.Length; l = k++)
                            if (SegmentsMeet(p[j], p[i], q[l], q[k])) return true;
            foreach (var p in pa) if (p.Length > 0 && b.Contains(p[0])) return true;
            foreach (var q in pb) if (q.Length > 0 && a.Contains(q[0])) return true;
            return false;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly bool[,] _ignore = new bool[32, 32];
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            StandIn.onFixedStep += Step;
            StandIn.onReset += () => { Array.Clear(_ignore); _touching.Clear(); Collider2D.all.Clear(); };
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { _ignore[layer1, layer2] = _ignore[layer2, layer1] = ignore; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity;
            foreach (var c in Collider2D.all.ToArray())
            {
                if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = d == Vector2.zero ? (c.Contains(origin) ? 0 : float.PositiveInfinity) : c.RayDistance(origin, d);
                if (t <= distance && t < best) { best = t; hit.collider = c; }
            }
            return hit;
        }

        // trigger messages among overlapping colliders (one of them a trigger) whose layers collide
        static void Step()
        {
            Collider2D.all.RemoveAll(c => c == null);
            var live = Collider2D.all.FindAll(c => c.live);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (a.serial > b.serial) (a, b) = (b, a);
                    // Unlike Unity, neither collider needs a Rigidbody2D for the pair to get
                    // trigger messages.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && !_ignore[a.gameObject.layer, b.gameObject.layer] && Geo.Overlap(a, b)) now.Add((a, b));
                }
            var before = _touching;
            _touching = now;
            foreach (var p in before) if (!now.Contains(p)) Send("OnTriggerExit2D", p);
            foreach (var p in now) Send(before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D", p);
        }

        static void Send(string message, (Collider2D a, Collider2D b) p)
        {
            if (p.a != null) p.a.gameObject.SendToAll(message, p.b);
            if (p.b != null) p.b.gameObject.SendToAll(message, p.a);
        }
    }

    public class Collider : Component { }
    public class Collision { }

    public static class Physics
    {
        static readonly bool[,] _ignore = new bool[32, 32];
        /// <summary>
        /// The flags are stored, but no 3D query here reads them. Unity applies them to 3D physics.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { _ignore[layer1, layer2] = _ignore[layer2, layer1] = ignore; }
    }
}
