using UnityEngine;

/// <summary>
/// A bomb of an airstrike (Resources/Airstrike): it falls from where it was spawned and, on
/// reaching the water, damages every hull within its blast radius except the player's side.
/// </summary>
public class Airstrike : MonoBehaviour
{
    public float FallSpeed = 150f;
    public float BlastRadius = 15f;

    [Tooltip("Height of the water surface.")]
    public float WaterLevel = 0f;

    private float damage;
    private bool exploded;

    public void SetProjectileDamage(float damage)
    {
        this.damage = damage;
    }

    private void Update()
    {
        if (exploded)
        {
            return;
        }

        Vector3 position = transform.position;
        position.y -= FallSpeed * Time.deltaTime;
        if (position.y <= WaterLevel)
        {
            position.y = WaterLevel;
            transform.position = position;
            Explode();
            return;
        }
        transform.position = position;
    }

    private void Explode()
    {
        exploded = true;

        System.Collections.Generic.List<Health> hit = new System.Collections.Generic.List<Health>();
        Collider[] colliders = Physics.OverlapSphere(transform.position, BlastRadius);
        for (int i = 0; i < colliders.Length; i++)
        {
            Health health = colliders[i].GetComponentInParent<Health>();
            if (health == null || hit.Contains(health) || !health.IsAlive() || health is PlayerHealth || health is AllyHealth)
            {
                continue;
            }
            hit.Add(health);
            health.TakeDamage(damage, ProjectileType.MortarBall);
        }

        Destroy(gameObject);
    }
}
