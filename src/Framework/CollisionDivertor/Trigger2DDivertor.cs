/*
 * Turns Unity's 2D trigger enter, stay and exit messages on this GameObject into public events
 * that pass on the other Collider2D, raising each only when something has subscribed.
 */
using System;
using UnityEngine;

public class Trigger2DDivertor : MonoBehaviour
{
    public event Action<Collider2D> onTriggerEnter2D;
    public event Action<Collider2D> onTriggerStay2D;
    public event Action<Collider2D> onTriggerExit2D;

    void OnTriggerEnter2D(Collider2D c)
    {
        if (onTriggerEnter2D != null)
        {
            onTriggerEnter2D(c);
        }
    }

    void OnTriggerStay2D(Collider2D c)
    {
        if (onTriggerStay2D != null)
        {
            onTriggerStay2D(c);
        }
    }

    void OnTriggerExit2D(Collider2D c)
    {
        if (onTriggerExit2D != null)
        {
            onTriggerExit2D(c);
        }
    }
}
