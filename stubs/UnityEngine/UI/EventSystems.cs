// Stand-in for the Unity engine (UnityEngine.EventSystems), not Unity: pointer events from the one finger.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position, pressPosition, delta;
        public GameObject pointerPress, pointerDrag;
        public bool eligibleForClick, dragging;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static PointerEventData _pointer;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            StandIn.onInput += Dispatch;
            StandIn.nodeScreenCentre = UIWorld.NodeCentre;
            StandIn.onReset += () => { _pointer = null; };
        }

        static void Dispatch()
        {
            bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0);
            // Only mouse button 0 drives events here, and hovering does nothing, while Unity's
            // input module also sends pointer enter and exit events.
            if (!down && !up && !Input.GetMouseButton(0)) return;
            Vector2 pos = Input.mousePosition;
            var hit = UIWorld.Raycast(pos);
            var p = _pointer;
            if (down)
            {
                p = _pointer = new PointerEventData { position = pos, pressPosition = pos, eligibleForClick = true };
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
                _pointer = null;
                return;
            }
            if (p.pointerDrag == null) return;
            // This threshold is fixed, while Unity reads EventSystem.pixelDragThreshold, which
            // defaults to 10 and can be changed.
            const int threshold = 10;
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
