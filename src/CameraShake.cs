using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shakes the camera.
/// </summary>
public class CameraShake : MonoBehaviour 
{
    /// <summary>
    /// Duration of the shake in seconds.
    /// </summary>
    public float Duration = 0.5f;
    
    /// <summary>
    /// Intensity of the shake.
    /// </summary>
    public float Intensity = 5f;
    
    /// <summary>
    /// Vibrato.
    /// </summary>
    public int Vibrato = 20;
    
    /// <summary>
    /// Randomness.
    /// </summary>
    public float Randomness = 40f;
    private float prevIntensity;

    private DG.Tweening.Tween shake; 

    void OnEnable()
    {
        EventManager.OnGunsFired += EventManager_OnGunsFired;
        EventManager.OnShipRammed += EventManager_OnGunsFired;
    }

    void OnDisable()
    {
        EventManager.OnGunsFired -= EventManager_OnGunsFired;
        EventManager.OnShipRammed -= EventManager_OnGunsFired;
    }

    /// <summary>
    /// Handles both guns fired and ramming; each event scales Intensity by its own value.
    /// </summary>
    void EventManager_OnGunsFired(float intensity)
    {
        // A new hit during a shake adds half the previous strength, so rapid hits of 1 give 1,
        // 1.5, 1.75, approaching 2.
        if (shake != null)
        {
            intensity += prevIntensity/2;
            // kill active shake
            shake.Kill();
            
            // reset pos
            transform.localPosition = Vector3.zero;
        }

        // shake cam pos
        shake = transform.DOShakePosition(Duration, intensity * Intensity, Vibrato, Randomness, false, true);
        // Not reset when a shake ends, so a later hit still adds half of the last strength while
        // the old tween reference remains non-null.
        prevIntensity = intensity;
    }
}
