// Stand-in for the Unity engine (art assets and renderers), not Unity: blank placeholders that carry a name; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// Art assets are empty objects that carry a name and a few plain properties, so nothing is
    /// loaded or drawn.
    /// </summary>
    public class Sprite : Object
    {
        public Rect rect { get; set; }
    }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh => _mesh ??= new Mesh { name = "Mesh" };
    }

    public enum SpriteDrawMode { Simple, Sliced }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min => center - size / 2;
        public Vector3 max => center + size / 2;

        public void Encapsulate(Bounds b)
        {
            Vector3 lo = min, hi = max, blo = b.min, bhi = b.max;
            lo = new Vector3(System.Math.Min(lo.x, blo.x), System.Math.Min(lo.y, blo.y), System.Math.Min(lo.z, blo.z));
            hi = new Vector3(System.Math.Max(hi.x, bhi.x), System.Math.Max(hi.y, bhi.y), System.Math.Max(hi.z, bhi.z));
            center = (lo + hi) / 2;
            size = hi - lo;
        }
    }

    public class Shader : Object
    {
        static readonly System.Collections.Generic.List<Shader> _all = new System.Collections.Generic.List<Shader>();
        public Shader() => _all.Add(this);
        /// <summary>
        /// Only shaders constructed in this process are found, where Unity also searches shaders
        /// included in the build.
        /// </summary>
        public static Shader Find(string name) => _all.Find(s => s && s.name == name);
    }

    public class Material : Object
    {
        /// <summary>
        /// Each setter drops its value, where Unity stores it on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
        public void SetTexture(string name, Texture value) { }
    }

    // Nothing is drawn, so a renderer has no extent: its bounds are a point at its position.
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public int sortingOrder { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public void Play() { }
    }
}
