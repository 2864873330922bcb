using UnityEngine;
using WelbeVel.Utility;

/// <summary>
/// Disables the main camera while this object is enabled
/// </summary>
public class DisableCameraOnEnable : MonoBehaviour
{
    /// <summary>
    /// Reference to the camera
    /// </summary>
    private Camera cam;

    #region MonoBehaviour Functions
    private void Awake()
    {
        // The main camera is cached once; a camera tagged later is not seen.
        this.cam = Camera.main;
    }

    private void OnEnable()
    {
        if(this.cam != null)
        {
            // Disabled while this object is active and enabled again when it is disabled.
            this.cam.enabled = false;
        }
    }

    private void OnDisable()
    {
        if (this.cam != null)
        {
            this.cam.enabled = true;
        }
    }
    #endregion
}
