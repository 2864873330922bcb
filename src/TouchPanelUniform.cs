/*
 * Builds a decaying force from drags in viewport units. OnDrag adds the converted delta, scaled by
 * unscaled frame time and Multiplier. Update decays the force by Drag each frame and raises
 * OnDragChanged when it differs from the last value sent. ResetForce zeroes it, and Force exposes
 * it read-only.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchPanelUniform : MonoBehaviour, IDragHandler
{
    /// <summary>
    /// The serializable subclass lets the Vector2 event be set up in the Inspector.
    /// </summary>
    [System.Serializable]
    public class OnDragChangedEvent : UnityEvent<Vector2> { }
    public OnDragChangedEvent OnDragChanged;

    public Camera cam;
    public float Drag = 0.98f;
    public float Multiplier = 1f;

    Vector2 force = Vector2.zero;
    public Vector2 Force
    {
        get { return force; }
    }

    void Awake()
    {
        // A camera assigned in the Inspector is kept, and Camera.main is used only as a fallback.
        if (cam == null)
        {
            cam = Camera.main;
        }
    }

    #region IDragHandler implementation
    float _multiplier;
    public virtual void OnDrag(PointerEventData eventData)
    {
        var vpdelta = cam.ScreenToViewportPoint(eventData.delta);
        _multiplier = Time.unscaledDeltaTime * Multiplier;
        force.x += vpdelta.x * _multiplier;
        force.y += vpdelta.y * _multiplier;
    }

    /// <summary>
    /// After a reset, the next Update sees a change from the last force sent and invokes
    /// OnDragChanged with zero, unless the last value sent was already zero.
    /// </summary>
    public virtual void ResetForce()
    {
        force.x = 0f;
        force.y = 0f;
    }
    #endregion

    Vector2 prevDrag = Vector2.zero;

    protected virtual void Update()
    {
        force.x *= Drag;
        force.y *= Drag;

        if (force != prevDrag)
        {
            prevDrag = force;

            if (OnDragChanged != null)
            {
                OnDragChanged.Invoke(force);
            }
        }
    }
}
