/*
 * Forwards Unity pointer clicks on a GameObject to an onClick event that carries that object. Get
 * reuses an existing listener or adds one, so repeated calls share one component.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class WEventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public event Action<GameObject> onClick;

    public static WEventTriggerListener Get(GameObject go)
    {
        WEventTriggerListener listener = go.GetComponent<WEventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<WEventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
