using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Accumulates swipe movement into a force that decays every frame, giving the camera momentum
/// after release.
/// </summary>
public class CameraTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool InvertX = false;
    public bool InvertY = false;
    public float drag = 50;
    public float multiplier = 10;

    protected Vector2 _dragForce = new Vector2();

    public bool IsDragging { get; protected set; }

    public Vector2 DragForce { get { return _dragForce; } }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 vector = eventData.delta;
        vector.x = (InvertX) ? -vector.x : vector.x;
        vector.y = (InvertY) ? -vector.y : vector.y;

        // Delta is in pixels, so a 3 px move with multiplier 10 adds 30.
        _dragForce += vector*multiplier;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        IsDragging = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        IsDragging = false;
    }

    protected virtual void Update()
    {
        // Exponential decay: at 60 fps with drag 50, about 83% of the force is removed each frame.
        // The removed fraction is capped at 1 so the sign never flips.
        _dragForce -= DragForce*Mathf.Min(Time.smoothDeltaTime*drag, 1f);
    }
}
