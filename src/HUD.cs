/*
 * Keeps one status widget per networked player ship, keyed by its Transform. The master player's
 * ship uses the pre-placed LocalStatus, while other ships get a widget built from StatusPrefab
 * under this object. Network spawn and destroy events create and remove entries, and ship
 * visibility events are forwarded to the matching widget.
 */
using UnityEngine;
using DaldeRio.Networking;

public class HUD : MonoBehaviour
{
    public GameObject StatusPrefab;
    public NetworkPlayerStatus LocalStatus;

    System.Collections.Generic.Dictionary<Transform, NetworkPlayerStatus> statuses = new System.Collections.Generic.Dictionary<Transform, NetworkPlayerStatus>();

    private void OnEnable()
    {
        NetworkEvents.OnPlayerSpawned += NetworkEvents_OnPlayerSpawned;
        NetworkEvents.OnPlayerDestroyed += NetworkEvents_OnPlayerDestroyed;

        EventManager.OnShipBecameVisible += EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible += EventManager_OnShipBecameInvisible;
    }

    private void OnDisable()
    {
        NetworkEvents.OnPlayerSpawned -= NetworkEvents_OnPlayerSpawned;
        NetworkEvents.OnPlayerDestroyed -= NetworkEvents_OnPlayerDestroyed;

        EventManager.OnShipBecameVisible -= EventManager_OnShipBecameVisible;
        EventManager.OnShipBecameInvisible -= EventManager_OnShipBecameInvisible;
    }
    
    private void NetworkEvents_OnPlayerSpawned(Transform player)
    {
        NetworkPlayerStatus status;
        var shipController = player.GetComponent<INetworkShipController>();

        // The master ship reuses LocalStatus rather than spawning a widget, and its entry is never
        // removed on destroy.
        if (shipController.IsMaster)
        {
            status = LocalStatus;            
        }
        else
        {
            var networkStatus = Instantiate(StatusPrefab);
            status = networkStatus.GetComponent<NetworkPlayerStatus>();

            // SetParent keeps world placement; the widget is then moved to the world origin and
            // given unit scale.
            status.transform.SetParent(transform, true);
            status.transform.position = Vector3.zero;
            status.transform.localScale = Vector3.one;
        }   

        // Dictionary.Add throws if this Transform is already tracked, so a repeated spawn event
        // stops here before Initialize runs.
        this.statuses.Add(player, status);

        status.Initialize(player, shipController.IsMaster);
    }
    
    private void NetworkEvents_OnPlayerDestroyed(Transform player)
    {
        NetworkPlayerStatus status;
        
        var shipController = player.GetComponent<INetworkShipController>();

        if (!shipController.IsMaster)
        {
            if(this.statuses.TryGetValue(player, out status))
            {
                Destroy(status.gameObject);
                this.statuses.Remove(player);
            }           
        }
    }

    private void EventManager_OnShipBecameVisible(Transform player)
    {        
        NetworkPlayerStatus status;
        // Visibility events for ships without an entry are ignored.
        if (this.statuses.TryGetValue(player, out status))
        {
            status.OnTargetVisibilityChanged(true);
        }
    }

    private void EventManager_OnShipBecameInvisible(Transform player)
    {    
        NetworkPlayerStatus status;
        if (this.statuses.TryGetValue(player, out status))
        {
            status.OnTargetVisibilityChanged(false);
        }
    }
}
