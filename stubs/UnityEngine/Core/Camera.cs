// Stand-in for the Unity engine (Camera), not Unity: projection geometry only, nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        bool _orthographic;
        // a screen-space canvas fills the view anew when the projection changes
        public bool orthographic { get => _orthographic; set { _orthographic = value; foreach (var c in Canvas.all) if (c && c.worldCamera == this) c.Fit(); } }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; } = 60;
        public Color backgroundColor { get; set; }

        // Half the view's height at distance z in front of the camera, in world units.
        float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z) / (Screen.height / 2f);
            var local = new Vector3((p.x - Screen.width / 2f) * h, (p.y - Screen.height / 2f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z) / (Screen.height / 2f);
            return new Vector3(Screen.width / 2f + local.x / h, Screen.height / 2f + local.y / h, local.z);
        }
    }
}
