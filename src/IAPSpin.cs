/*
 * Turns a pivot about its Y axis while the touch panel is dragged. The turn per drag update grows
 * with the square of the horizontal drag and is capped at maxRotationSpeed degrees.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.UI;

public class IAPSpin : MonoBehaviour
{
	[SerializeField] Transform rotationPivot;
    [SerializeField] TouchPanelUniform touchPanel;
    
    [SerializeField] float rotationFactor = 1000f;
    [SerializeField] float maxRotationSpeed = 1f;

    bool tweenComplete;
    bool doSpin;

    float maxAngleLocked = 80f;

    float lockedRotationFactor = -5000;
    
    void Awake()
    {
        tweenComplete = false;
        doSpin = true;
        touchPanel.OnDragChanged.AddListener(OnDrag);
    }

    public void ResetRotation()
    {
        rotationPivot.localEulerAngles = new Vector3(0, 0, 0);
        touchPanel.ResetForce();
    }

    public void OnDrag(Vector2 value)
    {
        // Squaring while keeping the sign makes small drags turn slowly: 0.02 gives 0.0004 times
        // 1000, so 0.4 degrees, while 0.05 would give 2.5 and is clamped to 1.
        float yRot = Mathf.Clamp(value.x * value.x * Mathf.Sign(value.x) * rotationFactor, -maxRotationSpeed, maxRotationSpeed);
        rotationPivot.localEulerAngles = new Vector3(0, rotationPivot.localEulerAngles.y + yRot, 0);
    }
}
