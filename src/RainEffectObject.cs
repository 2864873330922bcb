using UnityEngine;
/// <summary>
/// Keep rain effect on camera.
/// </summary>
public class RainEffectObject : MonoBehaviour
{
    /// <summary>
    /// Local offset to keep the rain away from the camera.
    /// </summary>
    public Vector3 Offset;

    /// <summary>
    /// Save transform for speed :)
    /// </summary>
    protected Transform _myTransform;

    /// <summary>
    /// Awake cache transform.
    /// </summary>
    protected void Awake()
    {
        // Cached because LateUpdate reads it every frame.
        _myTransform = transform;
    }

    /// <summary>
    /// LateUpdate keep position of camera.
    /// </summary>
    protected void LateUpdate()
    {
        // LateUpdate runs after the camera has moved this frame, so the rain does not lag one
        // frame behind.
        if (Camera.main != null)
        {
            // Offset is in camera space, so the rain turns with the camera as well as following
            // it.
            _myTransform.position = Camera.main.transform.TransformPoint(Offset);
        }
    }
}
