// Stand-in for the Unity engine (UnityEngine.EventSystems), not Unity: pointer events from the one finger.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public int pointerId;
        public Vector2 position, pressPosition, delta;
        public GameObject pointerEnter, pointerPress, rawPointerPress, pointerDrag;
        public bool eligibleForClick, dragging;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get { if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>(); return _current; }
            set { _current = value; }
        }
        void Awake() { _current = this; }

        public int pixelDragThreshold = 10;
        static PointerEventData _pointer;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            StandIn.onInput += Dispatch;
            StandIn.nodeScreenCentre = UIWorld.NodeCentre;
            StandIn.onReset += () => { _current = null; _pointer = null; };
        }

        static void Dispatch()
        {
            bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0);
            if (!down && !up && !Input.GetMouseButton(0)) return;
            Vector2 pos = Input.mousePosition;
            var hit = UIWorld.Raycast(pos);
            var p = _pointer;
            if (down)
            {
                p = _pointer = new PointerEventData { position = pos, pressPosition = pos, eligibleForClick = true };
                EnterExit(p, hit);
                p.rawPointerPress = hit;
                p.pointerPress = ExecuteHierarchy<IPointerDownHandler>(hit, p, (h, e) => h.OnPointerDown(e)) ?? Handler<IPointerClickHandler>(hit);
                p.pointerDrag = Handler<IDragHandler>(hit);
                return;
            }
            if (p == null) return;
            p.delta = pos - p.position;
            p.position = pos;
            if (up)
            {
                Execute<IPointerUpHandler>(p.pointerPress, p, (h, e) => h.OnPointerUp(e));
                if (p.eligibleForClick && p.pointerPress != null && p.pointerPress == Handler<IPointerClickHandler>(hit))
                    Execute<IPointerClickHandler>(p.pointerPress, p, (h, e) => h.OnPointerClick(e));
                if (p.dragging) Execute<IEndDragHandler>(p.pointerDrag, p, (h, e) => h.OnEndDrag(e));
                EnterExit(p, null);
                _pointer = null;
                return;
            }
            EnterExit(p, hit);
            if (p.pointerDrag == null) return;
            int threshold = _current != null ? _current.pixelDragThreshold : 10;
            if (!p.dragging && (p.position - p.pressPosition).sqrMagnitude >= threshold * threshold)
            {
                Execute<IBeginDragHandler>(p.pointerDrag, p, (h, e) => h.OnBeginDrag(e));
                p.dragging = true;
                if (p.pointerPress != p.pointerDrag)
                {
                    Execute<IPointerUpHandler>(p.pointerPress, p, (h, e) => h.OnPointerUp(e));
                    p.eligibleForClick = false;
                    p.pointerPress = null;
                }
            }
            if (p.dragging && p.delta != Vector2.zero) Execute<IDragHandler>(p.pointerDrag, p, (h, e) => h.OnDrag(e));
        }

        // exit from the old object up to the common parent, enter from the new one up to it
        static void EnterExit(PointerEventData p, GameObject target)
        {
            if (p.pointerEnter == target) return;
            Transform common = null;
            for (var t = target != null ? target.transform : null; t != null && common == null; t = t.parent)
                for (var o = p.pointerEnter != null ? p.pointerEnter.transform : null; o != null; o = o.parent)
                    if (o == t) { common = t; break; }
            for (var o = p.pointerEnter != null ? p.pointerEnter.transform : null; o != null && o != common; o = o.parent)
                Execute<IPointerExitHandler>(o.gameObject, p, (h, e) => h.OnPointerExit(e));
            p.pointerEnter = target;
            for (var t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, p, (h, e) => h.OnPointerEnter(e));
        }

        static List<T> Receivers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        static void Execute<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class
        {
            foreach (var h in Receivers<T>(go)) call(h, e);
        }

        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Receivers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class
        {
            var target = Handler<T>(go);
            Execute(target, e, call);
            return target;
        }
    }
}
