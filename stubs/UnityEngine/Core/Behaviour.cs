// Stand-in for the Unity engine (Behaviour, MonoBehaviour, coroutines), not Unity: only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true;
        [NonSerialized] internal bool _awoken, _started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (_go.activeInHierarchy) Call(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
        public bool isActiveAndEnabled => _enabled && !_destroyed && _go.activeInHierarchy;

        internal void Activate()
        {
            if (!_awoken) { _awoken = true; Call(this, "Awake", null); }
            if (_enabled && !_destroyed && _go.activeInHierarchy) Call(this, "OnEnable", null);
        }

        internal void Deactivate()
        {
            if (_enabled) Call(this, "OnDisable", null);
            StandIn._coroutines.ForEach(c => { if (c._owner == this) c._done = true; });
        }

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        // Calls a message by name, private ones too, as Unity does; an exception is logged and the frame goes on.
        internal static object Call(Object target, string method, object arg)
        {
            var type = target.GetType();
            if (!_methods.TryGetValue((type, method), out var mi))
            {
                for (var t = type; mi == null && t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == method && m.GetParameters().Length <= 1) { mi = m; break; }
                _methods[(type, method)] = mi;
            }
            if (mi == null) return null;
            try { return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, mi.GetParameters().Length == 0 ? null : new[] { arg }, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        /// <summary>
        /// Unity refuses with an error to start a coroutine on an inactive object; this stub starts
        /// it anyway.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { _owner = this };
            co._stack.Push(routine);
            StandIn._coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal int _frame;
        internal bool _done;

        internal bool ready => !_done && _frame < Time.frameCount && (_wait is AsyncOperation op ? op.isDone : !(_wait is Coroutine c) || c._done);

        internal void Step()
        {
            _frame = Time.frameCount;
            while (!_done)
            {
                bool more;
                try { more = _stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); _done = true; return; }
                if (!more)
                {
                    _stack.Pop();
                    _done = _stack.Count == 0;
                    continue;
                }
                _wait = _stack.Peek().Current;
                if (!(_wait is IEnumerator inner)) return;
                _stack.Push(inner);
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        internal float _progress;
        public virtual bool isDone => _isDone;
        public virtual float progress => _progress;
    }
}
