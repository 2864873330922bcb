/*
 * Overrides the main camera's far clip distance whenever a player is registered through
 * EventManager.
 */
using UnityEngine;

/// <summary>
/// Custom camera distance.
/// </summary>
public class CustomCameraDistance : MonoBehaviour 
{
    /// <summary>
    /// Custom clip distance.
    /// </summary>
	public float CustomFarDistance = 0f;

	void OnEnable () 
    {
		  EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
	}

	void OnDisable ()
	{
		  EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
	}

	void EventManager_OnRegisterPlayer (Transform item)
	{
	    // The default of zero, or any negative value, leaves the camera's own far clip plane
	    // untouched.
	    if (CustomFarDistance > 0)
	    {
        Camera.main.farClipPlane = CustomFarDistance;
	    }
	}

    private void Start()
    {
       
    }
}
