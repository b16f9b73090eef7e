// Stand-in for the Unity engine (SceneManagement), not Unity: scenes are empty and named; a load completes at the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
    }

    public struct Scene
    {
        internal readonly SceneData _data;
        internal Scene(SceneData data) { _data = data; }

        public string name => _data.name;

        public GameObject[] GetRootGameObjects()
        {
            var d = _data;
            return StandIn._objects.FindAll(go => !go._destroyed && go._scene == d && go._transform._parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static SceneData _active = new SceneData { name = "Boot" }, _dontDestroy = new SceneData { name = "DontDestroyOnLoad" };
        internal static readonly List<(string name, AsyncOperation op)> _loads = new List<(string, AsyncOperation)>();

        public static Scene GetActiveScene() => new Scene(_active);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            _loads.Add((sceneName, op));
            return op;
        }

        // Runs at the start of a frame: the old scene's objects (all but DontDestroyOnLoad ones) go, the new one is active.
        internal static void CompleteLoads()
        {
            foreach (var (name, op) in _loads.ToArray())
            {
                _loads.RemoveAt(0);
                foreach (var go in StandIn._objects.ToArray())
                    if (!go._destroyed && go._transform._parent == null && go._scene != _dontDestroy) go.DestroyNow();
                _active = new SceneData { name = name };
                op._progress = 1;
                op._isDone = true;
            }
        }

        internal static void Reset()
        {
            _loads.Clear();
            _active = new SceneData { name = "Boot" };
        }
    }
}
