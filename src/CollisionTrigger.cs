/*
 * Relays this object's 2D trigger and collision enter and exit events to whichever delegates other
 * code has assigned, so a script elsewhere can react to physics events here.
 */
using UnityEngine;

public class CollisionTrigger : MonoBehaviour {

    public System.Action<Collider2D> onTriggerEnter;
    public System.Action<Collider2D> onTriggerExit;

    public System.Action<Collision2D> onCollisionEnter;
    public System.Action<Collision2D> onCollisionExit;

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Each callback is skipped while unassigned, so an event nobody handles is dropped.
        if (onTriggerEnter != null)
        {
            onTriggerEnter(collider);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (onTriggerExit != null)
        {
            onTriggerExit(collider);
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (onCollisionEnter != null)
        {
            onCollisionEnter(coll);
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (onCollisionExit != null)
        {
            onCollisionExit(coll);
        }
    }
}
