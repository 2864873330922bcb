using System;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;

/// <summary>
/// Hull health, sail integrity and crew of a ship or destructible. Chain shot tears the sails,
/// scatter shot kills crew, every other hit goes to the hull; the object dies once, when the hull
/// reaches zero.
/// </summary>
public class Health : MonoBehaviour, IDamageable
{
    [SerializeField] private float startHealth = 100f;
    [SerializeField] private float startSailIntegrity = 100f;
    [SerializeField] private int startCrew = 50;

    protected float currentHealth;
    protected float currentSailIntegrity;
    protected float currentCrew;

    /// <summary>
    /// The transform of whoever hit last, read by the behaviour tree's GotAttacked task.
    /// </summary>
    [HideInInspector] public Transform lastAttacker;

    public event Action OnDeath;
    public event Action OnHit;

    private bool dead;
    private bool initialised;

    public float StartHealth
    {
        get { return startHealth; }
        set { startHealth = value; }
    }

    /// <summary>
    /// Until the first reset the current values read as the start values.
    /// </summary>
    public float CurrentHealth
    {
        get { return initialised ? currentHealth : startHealth; }
    }

    public float StartSailIntegrity
    {
        get { return startSailIntegrity; }
        set { startSailIntegrity = value; }
    }

    public float CurrentSailIntegrity
    {
        get { return initialised ? currentSailIntegrity : startSailIntegrity; }
    }

    public int StartCrew
    {
        get { return startCrew; }
        set { startCrew = value; }
    }

    public float CurrentCrew
    {
        get { return initialised ? currentCrew : startCrew; }
    }

    /// <summary>
    /// Fills every stat from its start value, unless something already reset or set it before the
    /// first frame (spawners set the start values first, the player sets its own health).
    /// </summary>
    protected virtual void Start()
    {
        if (!initialised)
        {
            ResetHealth();
        }
    }

    public virtual void ResetHealth()
    {
        initialised = true;
        dead = false;
        currentHealth = startHealth;
        currentSailIntegrity = startSailIntegrity;
        currentCrew = startCrew;

        OnHealthChanged();
        OnSailsIntegrityChanged();
        OnCrewChanged();
    }

    public bool IsAlive()
    {
        return !dead && CurrentHealth > 0f;
    }

    /// <summary>
    /// Hull damage, as the behaviour tree's attack agents deal it.
    /// </summary>
    public void Damage(float amount)
    {
        TakeDamage(amount, ProjectileType.Cannonball);
    }

    public void TakeDamage(float amount, ProjectileType type)
    {
        if (dead || amount <= 0f)
        {
            return;
        }

        EnsureInitialised();

        switch (type)
        {
            case ProjectileType.Chain:
                currentSailIntegrity = Mathf.Max(currentSailIntegrity - amount, 0f);
                OnSailsIntegrityChanged();
                break;
            case ProjectileType.Scatter:
                currentCrew = Mathf.Max(currentCrew - amount, 0f);
                OnCrewChanged();
                break;
            default:
                currentHealth = Mathf.Max(currentHealth - amount, 0f);
                OnHealthChanged();
                break;
        }

        if (OnHit != null)
        {
            OnHit();
        }

        if (currentHealth <= 0f)
        {
            Die();
        }
    }

    /// <summary>
    /// Sets the hull to the given value. There is no upper clamp, so a scripted scene may set more
    /// than StartHealth; zero kills.
    /// </summary>
    public void SetHealth(float value)
    {
        EnsureInitialised();
        currentHealth = Mathf.Max(value, 0f);
        if (currentHealth > 0f)
        {
            dead = false;
        }
        OnHealthChanged();

        if (currentHealth <= 0f)
        {
            Die();
        }
    }

    /// <summary>
    /// Repairs the hull by the amount, never above StartHealth. A dead hull is not repaired.
    /// </summary>
    public void RecoverHealth(float amount)
    {
        EnsureInitialised();
        if (dead)
        {
            return;
        }

        currentHealth = Mathf.Min(currentHealth + amount, startHealth);
        OnHealthChanged();
    }

    /// <summary>
    /// Called once, when the hull reaches zero.
    /// </summary>
    protected virtual void Death()
    {
        if (OnDeath != null)
        {
            OnDeath();
        }
    }

    protected virtual void OnHealthChanged()
    {
    }

    protected virtual void OnSailsIntegrityChanged()
    {
    }

    protected virtual void OnCrewChanged()
    {
    }

    /// <summary>
    /// A hit or heal before the first frame starts from the full start values.
    /// </summary>
    private void EnsureInitialised()
    {
        if (!initialised)
        {
            ResetHealth();
        }
    }

    private void Die()
    {
        if (dead)
        {
            return;
        }

        dead = true;
        Death();
    }
}
