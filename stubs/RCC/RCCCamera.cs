// Stand-in for the Realistic Car Controller camera (RCCCamera), the base of the game's GameCamera: a plain follow camera.
using UnityEngine;

/// <summary>
/// Follow camera after the Realistic Car Controller camera: it stays behind and above the followed
/// ship (playerCar) looking along the yaw, and pulls back a little as the ship speeds up.
/// </summary>
public class RCCCamera : MonoBehaviour
{
    public Transform playerCar;
    public Rigidbody playerRigid;

    [Header("Follow")]
    public float distance = 60f;
    public float height = 20f;
    public float heightOffset = 5f;
    public float lookHeight = 5f;
    [Tooltip("Extra distance per unit of the ship's speed.")]
    public float speedZoom = 0.2f;
    [Tooltip("How fast the camera catches up with its place, per second.")]
    public float followDamping = 5f;

    /// <summary>
    /// Heading the camera looks along, in degrees.
    /// </summary>
    public float yaw;

    private bool snap = true;

    protected virtual void OnEnable()
    {
        // A camera that was off jumps straight to its place instead of flying there.
        snap = true;
    }

    protected virtual void OnDisable()
    {
        snap = true;
    }

    protected virtual void Start()
    {
        if (playerCar != null)
        {
            if (playerRigid == null)
            {
                playerRigid = playerCar.GetComponent<Rigidbody>();
            }
            yaw = playerCar.eulerAngles.y;
        }
    }

    protected virtual void Update()
    {
        if (playerCar == null)
        {
            return;
        }

        float speed = playerRigid != null ? playerRigid.velocity.magnitude : 0f;
        Quaternion heading = Quaternion.Euler(0f, yaw, 0f);
        Vector3 wanted = playerCar.position
            - heading * Vector3.forward * (distance + speed * speedZoom)
            + Vector3.up * (height + heightOffset);

        if (snap)
        {
            transform.position = wanted;
            snap = false;
        }
        else
        {
            transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(followDamping * Time.deltaTime));
        }

        Vector3 lookAt = playerCar.position + Vector3.up * lookHeight;
        if (lookAt != transform.position)
        {
            transform.rotation = Quaternion.LookRotation(lookAt - transform.position);
        }
    }
}
