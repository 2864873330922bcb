using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// Pulls a ship inside its trigger toward the centre and damages it in proportion to the pull.
/// </summary>
public class WhirlPool : MonoBehaviour
{
    public float DamagePerSecond = 0.075f;

    private Transform shipTransform;
    private float size;
    private float maxDragForce;
    private Player player;
    private Rigidbody rigid;
    private Health health;
    public GameObject whirlPool;
    private Transform whirlPoolTransform;

    private bool pullShip;

    [Range(0, 5)]
    public float RotateSpeed = 3;
    private bool rotating = true;

    private void Awake()
    {
        // The collider radius in local units sets the distance scale of the pull.
        size = GetComponent<SphereCollider>().radius;
        whirlPoolTransform = whirlPool.transform;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Ignores colliders whose root has no Player and assumes a Player root also carries Health;
        // a later entry replaces the stored ship.
        Player enteringPlayer = other.transform.root.GetComponent<Player>();
        if (enteringPlayer == null)
        {
            return;
        }
        shipTransform = other.transform.root.transform;
        player = enteringPlayer;
        rigid = player.Rigidbody;
        health = shipTransform.GetComponent<Health>();
        maxDragForce = player.Speed * 0.5f;
        pullShip = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.GetComponent<Player>() == null)
        {
            return;
        }
        shipTransform = null;
        player.SetPullForce(0, transform.position);
        pullShip = false;
    }

    private void PullShip()
    {
        float dragforce = CalculateDragForce();
        // 1 at the centre and 0 at the edge; a radius of 10 and a ship 4 away give 0.6.
        float distance = 1 - (Vector3.Distance(transform.position, shipTransform.position) / size);        
        // With a Speed of 10, a drag of 0.7 and a distance of 0.6, this gives 5 × 1.3 = 6.5, and
        // 0.4875 damage per second.
        float pullForce = maxDragForce * (dragforce + distance); //Should have the highst force if both conditions are valid
        // Damage is applied on every physics step while the ship is inside, scaled to the step.
        health.TakeDamage(pullForce * DamagePerSecond * Time.fixedDeltaTime, ProjectileType.None);

        player.SetPullForce(pullForce, transform.position);
    }

    private float CalculateDragForce()
    {
        Vector3 playerforward = player.transform.TransformDirection(Vector3.right);
        Vector3 playerToCenter = transform.position - player.transform.position;

        //If the player is Dead ahead. the dot will be near 0
        float d1 = Vector3.Dot(playerforward.normalized, playerToCenter.normalized);
        
        // The result runs from 0.2 to 1.2, so some pull remains even when the dot is 0.
        return Mathf.Abs(d1) + 0.2f;
    }

    void Update()
    {
        RotateWhirlPool();
    }

   
    void FixedUpdate()
    {
        if(pullShip)
        {
            PullShip();
        }
    }

    private void RotateWhirlPool()
    {
        if (rotating)
        {
            // The flag is cleared until the full turn completes, so Update starts no new tweens in
            // between.
            rotating = false;
            // The turn is split into two half turns because DOTween takes the shortest path; each
            // half lasts RotateSpeed seconds.
            whirlPoolTransform.DORotate(new Vector3(0, 180, 0), RotateSpeed).OnComplete(RotateHalfway).SetEase(Ease.Linear);
        }
    }

    void RotateHalfway()
    {
        whirlPoolTransform.DORotate(new Vector3(0, 359.9f, 0), RotateSpeed).OnComplete(RotateDone).SetEase(Ease.Linear);
    }

    void RotateDone()
    {
        // Snaps back to 0 so the next turn starts from the same angle.
        whirlPoolTransform.localEulerAngles = new Vector3(0, 0, 0);
        rotating = true;
    }
}
