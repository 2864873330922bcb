using UnityEngine;

/// <summary>
/// One gun mount of a Fireable: its muzzles, its reload and its turning. Fireable asks it whether
/// it is loaded, spawns a shell at every muzzle and then tells it that it fired.
/// </summary>
public class Gun : MonoBehaviour
{
    public Transform[] FirePositions = new Transform[0];

    [Tooltip("Degrees per second the mount turns towards its aim.")]
    public float TurnSpeed = 90f;

    private float lastFireTime = -Mathf.Infinity;
    private float targetYaw;
    private bool turning;
    private ParticleSystem[] muzzleFlashes;

    private void Awake()
    {
        if (FirePositions == null || FirePositions.Length == 0)
        {
            // A mount without muzzles fires from its own position.
            FirePositions = new Transform[] { transform };
        }
        muzzleFlashes = GetComponentsInChildren<ParticleSystem>();
    }

    private void Update()
    {
        if (!turning)
        {
            return;
        }

        Quaternion goal = Quaternion.Euler(0f, targetYaw, 0f);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, goal, TurnSpeed * Time.deltaTime);
        if (Quaternion.Angle(transform.rotation, goal) < 0.1f)
        {
            turning = false;
        }
    }

    /// <summary>
    /// True once fireRate seconds have passed since the last shot.
    /// </summary>
    public bool CanAttack(float fireRate)
    {
        return Time.time - lastFireTime >= fireRate;
    }

    /// <summary>
    /// Starts the reload and flashes the muzzles.
    /// </summary>
    public void Fire()
    {
        lastFireTime = Time.time;
        if (muzzleFlashes == null)
        {
            muzzleFlashes = GetComponentsInChildren<ParticleSystem>();
        }
        for (int i = 0; i < muzzleFlashes.Length; i++)
        {
            if (muzzleFlashes[i] != null)
            {
                muzzleFlashes[i].Play();
            }
        }
    }

    /// <summary>
    /// Turns the mount towards a world yaw at TurnSpeed.
    /// </summary>
    public void Rotate(float yaw)
    {
        targetYaw = yaw;
        turning = true;
    }
}
