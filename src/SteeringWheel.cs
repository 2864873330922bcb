/*
 * Turns finger drags around the wheel's centre into a clamped wheel angle, spins it back to zero
 * after release, and reports the angle as a -1..1 steering value whenever it changes. Apply is the
 * one place that both rotates the graphic and reports.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The on-screen steering wheel. Turning it with a finger steers (-1 full left .. 1 full right,
/// reported through OnSteeringChanged); let go, it spins back to the middle and reports the
/// release.
/// </summary>
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public static event Action<float> OnSteeringChanged;

    [Tooltip("Wheel angle that gives full steering, in degrees.")]
    public float MaxAngle = 180f;

    [Tooltip("Degrees per second the wheel turns back after release.")]
    public float ReturnSpeed = 400f;

    private float angle;
    private float lastPointerAngle;
    private bool held;
    /// <summary>
    /// Last value sent; it starts at 0, so a wheel left in the middle never reports.
    /// </summary>
    private float reported;

    public void OnPointerDown(PointerEventData eventData)
    {
        held = true;
        // Starting from where the finger lands keeps a touch from making the wheel jump.
        lastPointerAngle = PointerAngle(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        float pointerAngle = PointerAngle(eventData.position);
        // Screen angles grow anticlockwise; turning the wheel clockwise steers right.
        float delta = Mathf.DeltaAngle(pointerAngle, lastPointerAngle);
        lastPointerAngle = pointerAngle;

        // Past the limit the angle stops but lastPointerAngle still follows the finger, so turning
        // back responds at once.
        angle = Mathf.Clamp(angle + delta, -MaxAngle, MaxAngle);
        Apply();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        held = false;
        EventManager.SteeringWheelReleased();
    }

    private void Update()
    {
        if (held || angle == 0f)
        {
            return;
        }
        // At ReturnSpeed 400, a wheel at 90 degrees reaches the middle in 0.225 s.
        angle = Mathf.MoveTowards(angle, 0f, ReturnSpeed * Time.unscaledDeltaTime);
        Apply();
    }

    private void Apply()
    {
        // Negated so that a positive angle shows as a clockwise turn.
        transform.localEulerAngles = new Vector3(0f, 0f, -angle);

        float steering = MaxAngle > 0f ? angle / MaxAngle : 0f;
        // For example, angle 90 with MaxAngle 180 reports 0.5.
        if (steering != reported)
        {
            reported = steering;
            if (OnSteeringChanged != null)
            {
                OnSteeringChanged(steering);
            }
        }
    }

    private float PointerAngle(Vector2 screenPosition)
    {
        Vector2 center = transform.position;
        Vector2 direction = screenPosition - center;
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }
}
