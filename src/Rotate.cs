/*
 * Spins the object each frame by Direction, read as Euler degrees per second in local space.
 */
using UnityEngine;


public class Rotate : MonoBehaviour
{
    public Vector3 Direction;

    void Update()
    {
        transform.localRotation *= Quaternion.Euler(Direction * Time.deltaTime);
    }
}
