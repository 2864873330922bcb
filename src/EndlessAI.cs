using UnityEngine;

/// <summary>
/// Sets up an endless-mode enemy for its wave: the hull type and its strength, which grows with the
/// waves. An elite enemy (five or more waves past its first wave) is stronger again.
/// </summary>
public class EndlessAI : MonoBehaviour
{
    [Tooltip("Extra strength of an elite enemy on top of the wave's modifier.")]
    public float EliteMultiplier = 1.5f;

    private bool baseRead;
    private float baseHealth;
    private float baseSails;
    private float baseDamage;
    private int baseLevel;

    /// <summary>
    /// Scales the prefab's own health, sails, damage and level by the modifier (and the elite
    /// multiplier); calling it again starts from the prefab's values.
    /// </summary>
    public void SetEnemy(ShipType type, float statsModifier, bool elite)
    {
        Enemy enemy = GetComponent<Enemy>();
        Health health = GetComponent<Health>();

        if (!baseRead)
        {
            baseRead = true;
            if (health != null)
            {
                baseHealth = health.StartHealth;
                baseSails = health.StartSailIntegrity;
            }
            if (enemy != null)
            {
                baseDamage = enemy.Damage;
                baseLevel = enemy.Level;
            }
        }

        float modifier = statsModifier * (elite ? EliteMultiplier : 1f);

        if (enemy != null)
        {
            enemy.ShipType = type;
            enemy.Damage = baseDamage * modifier;
            enemy.Level = Mathf.RoundToInt(baseLevel * modifier);
        }

        if (health != null)
        {
            health.StartHealth = baseHealth * modifier;
            health.StartSailIntegrity = baseSails * modifier;
            health.ResetHealth();
        }
    }
}
