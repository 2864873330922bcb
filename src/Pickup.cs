using UnityEngine;

/// <summary>
/// A pickup floating where a ship went down. When the player's ship touches it, it hands its
/// value to the battle (EventManager.Pickup) and disappears.
/// </summary>
public class Pickup : MonoBehaviour
{
    public PickupType Type;
    public float Value = 1f;

    private bool collected;

    private void OnTriggerEnter(Collider other)
    {
        if (collected || other == null)
        {
            return;
        }

        Transform root = other.transform.root;
        if (root.GetComponent<Player>() == null)
        {
            return;
        }

        collected = true;
        EventManager.Pickup(Type, Value);
        Destroy(gameObject);
    }
}
