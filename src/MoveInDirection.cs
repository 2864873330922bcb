/*
 * Moves the object along a decaying Direction plus a constant downward Gravity.
 */
using UnityEngine;

public class MoveInDirection : MonoBehaviour, IDirectionMover
{
    public Vector3 Direction { get;set; }
    public Vector3 Gravity { get; set; }
    public float Speed { get; set; }

    private void Start()
    {
        Gravity = new Vector3(0, -50, 0);
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step. At 0.02 s, Direction shrinks by
        // 1.96% each step.
        Direction -= Direction * 0.98f * Time.deltaTime;
        // Gravity is added as a velocity, not accumulated, so the fall speed stays at 50 units/s.
        transform.position += (Direction + Gravity) * Time.deltaTime;
    }
}
