/*
 * Forwards collisions on this body to subscribers, but only for contact points that touch one of
 * the colliders passed to SetListenedColliders.
 */
using UnityEngine;
using static EventManager;

public class CollisionListener : MonoBehaviour
{
    public GenericDoubleDelegate<Collision, Vector3> OnCollisionEnterEvent;

    Collider[] listenedColliders;

    public void SetListenedColliders(Collider[] colliders)
    {
        // This must be set before any collision reaches a subscribed listener, because
        // OnCollisionEnter reads the array.
        listenedColliders = colliders;
    }

    public void OnCollisionEnter(Collision col)
    {
        if(OnCollisionEnterEvent != null)
        {
            for (int i = 0; i < col.contacts.Length; i++)
            {
                for (int y = 0; y < listenedColliders.Length; y++)
                {
                    if(col.contacts[i].thisCollider == listenedColliders[y])
                    {
                        // This fires once for each matching contact, so a hit with three contacts
                        // on listened colliders raises the event three times.
                        OnCollisionEnterEvent(col, col.contacts[i].point);
                    }
                }
            }
        }
    }
}
