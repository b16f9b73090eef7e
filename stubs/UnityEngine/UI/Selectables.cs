// Stand-in for the Unity engine (UnityEngine.UI controls), not Unity: only what the game calls.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Image image => GetComponent<Image>();

        // interactable unless a parent CanvasGroup says otherwise (up to one that ignores its parents)
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// The pointer button is not checked, so any button clicks. Unity's Button reacts only to
        /// the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup _group;
        bool _isOn;

        public ToggleGroup group
        {
            set
            {
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (_group == null) return;
                _group.RegisterToggle(this);
                if (_isOn && IsActive()) _group.NotifyToggleOn(this);
            }
        }

        public bool isOn
        {
            get => _isOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        internal void Set(bool value, bool sendCallback)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
            {
                _isOn = true;
                _group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(_isOn);
        }

        /// <summary>
        /// As with Button, any pointer button toggles here, where Unity only takes the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> _toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { _toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return _toggles.Exists(t => t.isOn); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in _toggles.ToArray()) if (t != toggle) t.Set(false, sendCallback);
        }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in _toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        public float minValue = 0, maxValue = 1;
        float _value;

        public float value
        {
            get => _value;
            // Setting only clamps. Unlike Unity's Slider, no change event is sent and wholeNumbers
            // does not exist.
            set { _value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    // the finger drags the content along the allowed axes, kept inside the viewport
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        [System.NonSerialized] Vector2 _startCursor, _startPosition;

        RectTransform viewRect => transform as RectTransform;

        bool Local(PointerEventData e, out Vector2 local)
        {
            Camera cam = null;
            for (var t = transform; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) cam = c.eventCamera; }
            return RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, e.position, cam, out local);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive()) return;
            Local(eventData, out _startCursor);
            _startPosition = content.anchoredPosition;
        }

        /// <summary>
        /// Content is clamped into the view on every drag step, like Unity's Clamped mode. Unity's
        /// default Elastic mode lets it overshoot and spring back.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive() || !Local(eventData, out var cursor)) return;
            var pos = _startPosition + (cursor - _startCursor);
            if (!horizontal) pos.x = content.anchoredPosition.x;
            if (!vertical) pos.y = content.anchoredPosition.y;
            content.anchoredPosition = pos;
            var view = viewRect.rect;
            Vector2 min = viewRect.InverseTransformPoint(content.TransformPoint(content.rect.min));
            Vector2 max = viewRect.InverseTransformPoint(content.TransformPoint(content.rect.max));
            content.anchoredPosition = pos + new Vector2(Keep(min.x, max.x, view.xMin, view.xMax, content.pivot.x), Keep(min.y, max.y, view.yMin, view.yMax, content.pivot.y));
        }

        /// <summary>
        /// Nothing moves after release. Unity's ScrollRect keeps the content moving with inertia by
        /// default.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData) { }

        // the offset that brings [min,max] back over the view (a smaller content stays at its pivot's side)
        static float Keep(float min, float max, float viewMin, float viewMax, float pivot)
        {
            float spare = (viewMax - viewMin) - (max - min);
            if (spare > 0) { min -= spare * pivot; max += spare * (1 - pivot); }
            if (min > viewMin) return viewMin - min;
            if (max < viewMax) return viewMax - max;
            return 0;
        }
    }
}
