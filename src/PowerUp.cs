using UnityEngine;

/// <summary>
/// Stores the state of an owned power up: its type (PowerUpType), its data index, the remaining time, whether it is active and the amount.
/// </summary>
public class PowerUp
{
    /// <summary>
    /// Index into PowerUpsManager's powerUpData array, so reordering that array changes which data
    /// a saved power-up uses.
    /// </summary>
    public int PowerUpDataIndex;
    public PowerUpType PowerUpType;
    /// <summary>
    /// Seconds left while active.
    /// </summary>
    public int RemainingTime;
    public bool Active;
    public int Amount;
}
