// Stand-in for the Unity engine (GameObject, Component), not Unity: only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Each object keeps its components in one list that includes its transform. SetActive checks
    /// whether activeInHierarchy changed, and Propagate then runs Activate or Deactivate on
    /// behaviours down the child tree. Instantiate copies a whole tree through CloneTree before
    /// fields are filled in.
    /// </summary>
    public sealed class GameObject : Object
    {
        // Set by the bundle reader while it builds a prefab: such objects are assets, in no scene, and get no messages.
        internal static bool buildingAsset;
        internal readonly bool _asset;
        internal bool _activeSelf = true;
        internal Transform _transform;
        internal readonly List<Component> _components = new List<Component>();
        internal SceneData _scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _asset = buildingAsset;
            Attach(new Transform());
            if (!_asset) { StandIn._objects.Add(this); _scene = SceneManager._active; }
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here, where Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, where Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_asset && !_destroyed && activeTree;
        internal bool activeTree => _activeSelf && (_transform._parent == null || _transform._parent._go.activeTree);
        public Scene scene => new Scene(_transform.root._go._scene);

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        // This object's activeInHierarchy became `active`: Awake/OnEnable or OnDisable down the tree.
        internal void Propagate(bool active)
        {
            foreach (var c in _components.ToArray())
            {
                if (activeInHierarchy != active) return;
                if (c is Behaviour b && !b._destroyed) { if (active) b.Activate(); else b.Deactivate(); }
            }
            foreach (var child in _transform._children.ToArray())
                if (child._go._activeSelf && activeInHierarchy == active) child._go.Propagate(active);
        }

        internal void Attach(Component c)
        {
            c._go = this;
            if (c is Transform t) _transform = t;
            _components.Add(c);
            if (c is Behaviour b && !_asset) StandIn._behaviours.Add(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return _transform as RectTransform ?? ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b && activeInHierarchy) b.Activate();
            return c;
        }

        RectTransform ToRectTransform()
        {
            var old = _transform;
            var rt = new RectTransform { _parent = old._parent, _localPosition = old._localPosition, _localRotation = old._localRotation, _localScale = old._localScale };
            rt._children.AddRange(old._children);
            foreach (var ch in rt._children) ch._parent = rt;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            _components.Remove(old);
            old._destroyed = true;
            Attach(rt);
            _components.Remove(rt);
            _components.Insert(0, rt);
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.Find(c => type.IsInstanceOfType(c) && !c._destroyed);
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, true, includeInactive);
            return l.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t._parent)
                if (t._go.activeTree && t._go.GetComponent(typeof(T)) is T found) return found;
            return default;
        }

        void Collect<T>(List<T> list, bool deep, bool includeInactive)
        {
            if (!includeInactive && !activeTree) return;
            foreach (var c in _components) if (c is T t && !c._destroyed) list.Add(t);
            if (deep) foreach (var ch in _transform._children) ch._go.Collect(list, true, includeInactive);
        }

        internal void SendToAll(string method, object arg)
        {
            foreach (var c in _components.ToArray()) if (c is Behaviour b && !b._destroyed) Behaviour.Call(b, method, arg);
        }

        public static GameObject Find(string name) => StandIn._objects.Find(go => go.name == name && go.activeInHierarchy);

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var go = new GameObject(name) { layer = layer, tag = tag, _activeSelf = false };
            if (_transform is RectTransform) go.ToRectTransform();
            map[this] = go;
            map[_transform] = go._transform;
            foreach (var c in _components)
            {
                if (c is Transform || c._destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            foreach (var ch in _transform._children)
            {
                var n = ch._go.CloneTree(map);
                n._activeSelf = ch._go._activeSelf;
                n._transform._parent = go._transform;
                go._transform._children.Add(n._transform);
            }
            return go;
        }

        internal void DestroyNow()
        {
            if (_destroyed) return;
            if (activeInHierarchy) { _activeSelf = false; Propagate(false); }
            Release();
            var p = _transform._parent;
            if (p != null) p._children.Remove(_transform);
            _transform._parent = null;
        }

        void Release()
        {
            foreach (var ch in _transform._children.ToArray()) ch._go.Release();
            foreach (var c in _components.ToArray())
            {
                if (c is Behaviour b && b._awoken) Behaviour.Call(b, "OnDestroy", null);
                c._destroyed = true;
            }
            _destroyed = true;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _go;
        internal virtual bool drivesScreenRect => false;

        public GameObject gameObject => _go;
        public Transform transform => _go._transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public bool CompareTag(string tag) => _go.CompareTag(tag);
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();

        internal void DestroyNow()
        {
            // A Transform is skipped here with no message, where Unity logs an error that it can't
            // be destroyed.
            if (_destroyed || this is Transform) return;
            if (this is Behaviour b)
            {
                if (_go.activeInHierarchy) b.Deactivate();
                if (b._awoken) Behaviour.Call(b, "OnDestroy", null);
            }
            _go._components.Remove(this);
            _destroyed = true;
        }
    }
}
