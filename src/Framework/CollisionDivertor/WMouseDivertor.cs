/*
 * Republishes Unity's mouse enter, over and exit messages for this GameObject's collider as events
 * that carry this object's own Transform, so one listener can tell which object the pointer is on.
 */
using System;
using UnityEngine;

public class WMouseDivertor : MonoBehaviour
{
    public event Action<Transform> onMouseEnter;
    public event Action<Transform> onMouseOver;
    public event Action<Transform> onMouseExit;
	
	void OnMouseEnter ()
    {
        if (onMouseEnter != null)
        {
            onMouseEnter(transform);
        }
	}
	
	void OnMouseOver ()
    {
        if (onMouseOver != null)
        {
            onMouseOver(transform);
        }
	}

    void OnMouseExit()
    {
        if (onMouseExit != null)
        {
            onMouseExit(transform);
        }
	}
}
