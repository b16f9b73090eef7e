/*
 * Forwards the 2D collision enter, stay and exit messages Unity sends to this GameObject into
 * public events, so code elsewhere can react to them; each event is raised only when it has
 * subscribers.
 */
using System;
using UnityEngine;

public class Collision2DDivertor : MonoBehaviour
{
    public event Action<Collision2D> onCollisionEnter2D;
    public event Action<Collision2D> onCollisionStay2D;
    public event Action<Collision2D> onCollisionExit2D;

    void OnCollisionEnter2D(Collision2D c)
    {
        if (onCollisionEnter2D != null)
        {
            onCollisionEnter2D(c);
        }
    }

    void OnCollisionStay2D(Collision2D c)
    {
        if (onCollisionStay2D != null)
        {
            onCollisionStay2D(c);
        }
    }

    void OnCollisionExit2D(Collision2D c)
    {
        if (onCollisionExit2D != null)
        {
            onCollisionExit2D(c);
        }
    }
}
