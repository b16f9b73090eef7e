// Stand-in for the Unity engine (Time), not Unity: a fixed simulated step of 1/60 s per frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const float frameStep = 1 / 60f;
        internal static double _time, _unscaledTime, _fixedTime;
        internal static bool _inFixed;

        public static float time => (float)(_inFixed ? _fixedTime : _time);
        /// <summary>
        /// Unity measures each frame's real duration, but here deltaTime is always frameStep times
        /// timeScale outside the fixed step.
        /// </summary>
        public static float deltaTime => _inFixed ? fixedDeltaTime : frameStep * timeScale;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => frameStep;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            _time = _unscaledTime = _fixedTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
        }
    }
}
