using UnityEngine;

/// <summary>
/// The player's health. Every change is announced through EventManager so the HUD, the camera
/// shake and the mission react; death raises PreKillPlayer.
/// </summary>
public class PlayerHealth : Health
{
    /// <summary>
    /// Hull as a fraction of StartHealth, 0..1.
    /// </summary>
    public float CurrentHealth01
    {
        get
        {
            if (StartHealth <= 0f)
            {
                return 0f;
            }
            return Mathf.Clamp01(CurrentHealth / StartHealth);
        }
    }

    void OnEnable()
    {
        EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
    }

    void OnDisable()
    {
        EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
    }

    /// <summary>
    /// The Repair power restores the hull to StartHealth, as the emergency repair does.
    /// </summary>
    void EventManager_OnSpecialUsed(SpecialType item, int amount)
    {
        if (item == SpecialType.Repair)
        {
            RecoverHealth(StartHealth);
        }
    }

    /// <summary>
    /// Fills the stats from the start values, then sets the hull and crew to the given values
    /// (a damaged ship keeps its damage between battles).
    /// </summary>
    public void ResetHealth(float health, float crew)
    {
        ResetHealth();
        currentCrew = Mathf.Clamp(crew, 0f, StartCrew);
        OnCrewChanged();
        SetHealth(Mathf.Min(health, StartHealth));
    }

    /// <summary>
    /// Adds crew, never above StartCrew.
    /// </summary>
    public void RecoverCrew(float amount)
    {
        currentCrew = Mathf.Min(currentCrew + amount, StartCrew);
        OnCrewChanged();
    }

    protected override void OnHealthChanged()
    {
        base.OnHealthChanged();
        EventManager.PlayerHealthChanged(CurrentHealth01);
    }

    protected override void OnSailsIntegrityChanged()
    {
        base.OnSailsIntegrityChanged();
        EventManager.PlayerSailIntegrityChanged(StartSailIntegrity > 0f ? Mathf.Clamp01(CurrentSailIntegrity / StartSailIntegrity) : 0f);
    }

    protected override void OnCrewChanged()
    {
        base.OnCrewChanged();
        EventManager.PlayerCrewChanged(CurrentCrew / StartCrew, StartCrew);
    }

    protected override void Death()
    {
        base.Death();
        EventManager.PreKillPlayer();
    }
}
