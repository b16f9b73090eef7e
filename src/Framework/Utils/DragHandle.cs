/*
 * Passes Unity EventSystem pointer and drag callbacks on this GameObject to C# events, so other
 * scripts can subscribe instead of implementing the handler interfaces. Each handler raises its
 * event only when it has subscribers; with none, the callback is ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragHandle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {
    /// <summary>
    /// Subscribers receive the same PointerEventData object the EventSystem passed to the handler.
    /// </summary>
    public event Action<PointerEventData> OnBeginDragCB;
    public event Action<PointerEventData> OnDragCB;
    public event Action<PointerEventData> OnEndDragCB;
    public event Action<PointerEventData> OnPointerDownCB;
    public event Action<PointerEventData> OnPointerUpCB;
    void Start () {
		
	}
	
	void Update () {
		
	}
    public void OnBeginDrag(PointerEventData eventData) {
        if (OnBeginDragCB != null) {
            OnBeginDragCB(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        if (OnDragCB != null) {
            OnDragCB(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (OnEndDragCB != null) {
            OnEndDragCB(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (OnPointerDownCB != null) {
            OnPointerDownCB(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (OnPointerUpCB != null) {
            OnPointerUpCB(eventData);
        }
    }

    /// <summary>
    /// Collision callbacks only write a log line; Unity calls them only for 3D physics contacts on
    /// this object.
    /// </summary>
    public void OnCollisionEnter(Collision collision) {
        Debug.Log ("DragHandle:OnCollisionEnter()");
    }

    public void OnCollisionStay(Collision collision) {
        Debug.Log ("DragHandle:OnCollisionStay()");
    }

    public void OnCollisionExit(Collision collision) {
        Debug.Log("DragHandle:OnCollisionExit()");
    }
}
