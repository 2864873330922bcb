/*
 * Collects a death inventory pile when its trigger fires, but only while its map location is
 * targeted and not colliding; collection then happens once and the object is deactivated.
 */
using UnityEngine;
using WelbeVel;

namespace MissionMap
{
    [RequireComponent(typeof(TriggerObject))]
    public class DeathPile : MonoBehaviour
    {
        [SerializeField] public Account.DeathInventoryPile DeathPileInstance;

        TriggerObject trigger;
        MapLocation mapLocation;

        void Awake()
        {
            mapLocation = GetComponent<MapLocation>();
            trigger = GetComponent<TriggerObject>();
            trigger.OnTriggerEnterEvent += CollectDeathPile;
            trigger.SetLayer(LayerMask.NameToLayer("MapLocation"));
        }

        void CollectDeathPile()
        {
            if (!mapLocation.isTargeted || mapLocation.isColliding)
                return;

            DeathPileInstance.Collect();
            // Unsubscribing keeps any later trigger event from collecting the same pile again.
            trigger.OnTriggerEnterEvent -= CollectDeathPile;

            gameObject.SetActive(false);
        }
    }
}
