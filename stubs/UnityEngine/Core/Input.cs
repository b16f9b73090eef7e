// Stand-in for the Unity engine (Input), not Unity: the StandIn finger is touch 0 and mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// One finger stands in for both touch 0 and mouse button 0; it is set from outside and turned
    /// into down, held and up edges once per frame by NextFrame.
    /// </summary>
    public enum KeyCode { Escape = 27, Space = 32, G = 103, R = 114 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
    }

    public static class Input
    {
        internal static bool _fingerDown, _held, _down, _up;
        internal static Vector2 _fingerPosition;
        internal static readonly HashSet<KeyCode> _pressedKeys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => _fingerPosition;
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static int touchCount => _held || _up ? 1 : 0;
        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { new Touch { position = _fingerPosition } };
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        // Edge states for the frame that starts now.
        internal static void NextFrame()
        {
            _down = _fingerDown && !_held;
            _up = !_fingerDown && _held;
            _held = _fingerDown;
            _keysDown.Clear();
            _keysDown.UnionWith(_pressedKeys);
            _pressedKeys.Clear();
        }

        internal static void Reset()
        {
            _fingerDown = _held = _down = _up = false;
            _fingerPosition = Vector2.zero;
            _pressedKeys.Clear();
            _keysDown.Clear();
            multiTouchEnabled = true;
        }
    }
}
