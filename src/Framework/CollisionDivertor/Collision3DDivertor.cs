/*
 * Forwards the 3D collision enter, stay and exit messages Unity sends to this GameObject into
 * public events; each handler invokes its event only when it has subscribers, since a null event
 * cannot be invoked.
 */
using System;
using UnityEngine;

public class Collision3DDivertor : MonoBehaviour
{
    public event Action<Collision> onCollision3DEnter;
    public event Action<Collision> onCollision3DStay;
    public event Action<Collision> onCollision3DExit;

    void OnCollisionEnter(Collision c)
    {
        if (onCollision3DEnter != null)
        {
            onCollision3DEnter(c);
        }
    }

    void OnCollisionStay(Collision c)
    {
        if (onCollision3DStay != null)
        {
            onCollision3DStay(c);
        }
    }

    void OnCollisionExit(Collision c)
    {
        if (onCollision3DExit != null)
        {
            onCollision3DExit(c);
        }
    }
}
