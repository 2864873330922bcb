/*
 * Kills any object whose root carries Health when it enters this trigger.
 */
using UnityEngine;

public class InstantKillTrigger : MonoBehaviour
{
    private float damage;

    private void Start()
    {
        // float.MaxValue exceeds any finite health value.
        damage = float.MaxValue;
    }

    private void OnTriggerEnter(Collider col)
    {
        Health h = col.transform.root.GetComponent<Health>();

        if (h != null)
        {
            h.Damage(damage);
        }
    }
}
