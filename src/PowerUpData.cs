using UnityEngine;
using System;

/// <summary>
/// Store information for a PowerUp: its type (PowerUpType), duration and price.
/// </summary>
[Serializable]
public class PowerUpData
{
    public PowerUpType PowerUpType;
    /// <summary>
    /// Converted to whole seconds on activation, e.g. 0.5 gives 1800.
    /// </summary>
    public float DurationHours;
    public int Price;
}
