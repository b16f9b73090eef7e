// Not Unity API: the stand-in engine's driver, for the host and tests (Unity's player loop and input device do this part).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Object> _pendingDestroy = new List<Object>();

        // DOTween and the asset stand-ins hook here.
        public static event Action onReset, onUpdate;
        // Physics (fixed step: trigger messages) and the EventSystem (pointer dispatch) hook here.
        internal static event Action onFixedStep, onInput;
        // Set by the UI stand-in: the screen centre of the active UI node named nameOrPath.
        internal static Func<string, Vector2?> nodeScreenCentre;

        public static string lastOpenedURL { get; internal set; }

        static string _streamingAssetsPath;
        public static string streamingAssetsPath
        {
            get => _streamingAssetsPath ??= FindStreamingAssets();
            set => _streamingAssetsPath = value;
        }

        static string FindStreamingAssets()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets"))) return Path.Combine(d.FullName, "Assets", "StreamingAssets");
            return null;
        }

        static StandIn() => Reset();

        public static void Reset(string persistentDataPath = null)
        {
            foreach (var go in _objects.ToArray()) if (go._transform._parent == null) go.DestroyNow();
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            SceneManager.Reset();
            lastOpenedURL = null;
            Application.persistentDataPath = persistentDataPath ?? Application.defaultPersistentDataPath;
            onReset?.Invoke();
        }

        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Time.frameCount++;
                Time._unscaledTime += Time.frameStep;
                Time._time += Time.frameStep * Time.timeScale;
                SceneManager.CompleteLoads();
                Input.NextFrame();
                foreach (var b in _behaviours.ToArray())
                    if (!b._started && b.isActiveAndEnabled) { b._started = true; Behaviour.Call(b, "Start", null); }
                while (Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6)
                {
                    Time._fixedTime += Time.fixedDeltaTime;
                    Time._inFixed = true;
                    Send("FixedUpdate");
                    onFixedStep?.Invoke();
                    Time._inFixed = false;
                }
                onInput?.Invoke();
                Send("Update");
                foreach (var co in _coroutines.ToArray()) if (co.ready) co.Step();
                onUpdate?.Invoke();
                Send("LateUpdate");
                // OnGUI is sent once per frame here, while Unity calls it once for each GUI event,
                // which is at least twice in a frame.
                Send("OnGUI");
                foreach (var o in _pendingDestroy.ToArray()) Object.DestroyImmediate(o);
                _pendingDestroy.Clear();
                _objects.RemoveAll(go => go._destroyed);
                _behaviours.RemoveAll(b => b._destroyed);
                _coroutines.RemoveAll(c => c._done);
            }
        }

        static void Send(string message)
        {
            foreach (var b in _behaviours.ToArray()) if (b._started && b.isActiveAndEnabled) Behaviour.Call(b, message, null);
        }

        public static void Wait(float seconds)
        {
            double end = Time._unscaledTime + seconds - 1e-6;
            while (Time._unscaledTime < end) Frame();
        }

        public static void Press(Vector2 screenPos) { Input._fingerDown = true; Input._fingerPosition = screenPos; }
        public static void Move(Vector2 screenPos) => Input._fingerPosition = screenPos;
        public static void Release() => Input._fingerDown = false;
        public static void Tap(Vector2 screenPos) { Press(screenPos); Frame(); Release(); Frame(); }
        public static void TapNode(string nameOrPath) => Tap(nodeScreenCentre(nameOrPath) ?? throw new ArgumentException("no active UI node " + nameOrPath));
        public static void Key(KeyCode key) => Input._pressedKeys.Add(key);
    }
}
