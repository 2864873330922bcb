using UnityEngine;
using System.Runtime;
using UnityEngine.UI;

/// <summary>
/// Show transforms on radar.
/// </summary>
public class GameRadar : Radar
{
    /// <summary>
    /// Get camera rotation.
    /// </summary>
    private float yaw;

    private RectTransform target;

    public Image TargetSprite;

    /// <summary>
    /// Subscribe to events.
    /// </summary>
    protected void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        
        EventManager.OnRegisterTargetEnemy += EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled += EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;

        // Unregistering an enemy shares the kill handler because both only remove the marker.
        EventManager.OnUnregisterEnemy += EventManager_OnEnemyKilled; // unregister also enemy since it will remove the marker

        EventManager.OnRegisterDestination += EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination += EventManager_OnUnregisterDestination;
        
        EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;

        // Requires TargetSprite to be assigned before enable.
        target = TargetSprite.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Remove listener.
    /// </summary>
    protected void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        
        EventManager.OnRegisterTargetEnemy -= EventManager_OnRegisterTargetEnemy;
        EventManager.OnAllyKilled -= EventManager_OnAllyKilled;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;

        EventManager.OnUnregisterEnemy -= EventManager_OnEnemyKilled; // unregister also enemy since it will remove the marker
        
        EventManager.OnRegisterDestination -= EventManager_OnRegisterDestination;
        EventManager.OnUnregisterDestination -= EventManager_OnUnregisterDestination;
        
        EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
    }
    /// <summary>
    /// Register target enemy.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnRegisterTargetEnemy(Transform item)
    {
        // An enemy already on the radar is re-skinned with the target sprite and size instead of
        // getting a second blip.
        Blip myBlip = Blips.Find(x => x.target == item);

        if (myBlip != null)
            {
                myBlip.image.sprite = TargetSprite.sprite;
                myBlip.image.GetComponent<RectTransform>().sizeDelta = target.sizeDelta;
                
            }
        else
            {
                    SetEntitiy(item, TargetSprite);
            }
        }   
    /// <summary>
    /// Register ally.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnRegisterAlly(Transform item)
    {
        SetEntitiy(item, AllyPrefab);
    }

    /// <summary>
    /// Remove blip.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnAllyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    /// <summary>
    /// Register transform.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnRegisterDestination(Transform item)
    {
        SetEntitiy(item, DestinationPrefab);
    }

    /// <summary>
    /// Remove blip.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnUnregisterDestination(Transform item)
    {
        RemoveEntity(item);
    }

    /// <summary>
    /// Register the player and initialize the radar.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnRegisterPlayer(Transform item)
    {
        this.player = item;
        this.Initialize();
    }

    /// <summary>
    /// Register enemy transform.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnRegisterEnemy(Transform item)
    {                                                                 
        SetEntitiy(item, EnemyPrefab);
    }

    /// <summary>
    /// Remove blip.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnEnemyKilled(Transform item)
    {
        RemoveEntity(item);
    }

    /// <summary>
    /// Set camera yaw.
    /// </summary>
    /// <param name="item">Item.</param>
    private void EventManager_OnCameraYawChanged(float item)
    {
        this.yaw = item;
    }
    
    /// <summary>
    /// The radar turns with the camera yaw received from GameCamera, not the ship's heading.
    /// </summary>
    protected override float GetPlayerRotation()
    {
        return this.yaw;
    }
}
