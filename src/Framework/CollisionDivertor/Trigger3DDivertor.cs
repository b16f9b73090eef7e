/*
 * Turns Unity's 3D trigger enter, stay and exit messages on this GameObject into public events
 * that pass on the other Collider, raising each one only when it has subscribers.
 */
using System;
using UnityEngine;

public class Trigger3DDivertor : MonoBehaviour
{
    public event Action<Collider> onTrigger3DEnter;
    public event Action<Collider> onTrigger3DStay;
    public event Action<Collider> onTrigger3DExit;

    void OnTriggerEnter(Collider c)
    {
        if (onTrigger3DEnter != null)
        {
            onTrigger3DEnter(c);
        }
    }

    void OnTriggerStay(Collider c)
    {
        if (onTrigger3DStay != null)
        {
            onTrigger3DStay(c);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (onTrigger3DExit != null)
        {
            onTrigger3DExit(c);
        }
    }
}
