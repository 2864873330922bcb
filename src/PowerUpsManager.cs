/*
 * Tracks owned power ups, one entry per PowerUpType, and saves them as XML into
 * Account.PowerUpsData after changes. AddPowerUp adds stock. ActivatePowerUp spends one and makes
 * sure PowerUpTimer runs. The timer counts active entries down once per second, saving each tick
 * and deactivating expired ones. OnPowerUpsUpdated tells listeners about changes, and Ini loads
 * saved state, resuming the timer if anything was active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using WelbeVel;
using WelbeVel.Serialize;

public class PowerUpsManager : Singleton<PowerUpsManager>
{
    public static EventManager.Event OnPowerUpsUpdated;
    [SerializeField]
	private PowerUpData[] powerUpData;
	/// <summary>
	/// The timer iterates up to this count rather than powerUps.Count.
	/// </summary>
	private int powerUpsCount;
	private List<PowerUp> powerUps = new List<PowerUp>();
    /// <summary>
    /// Prevents a second PowerUpTimer from being started while one runs.
    /// </summary>
    private bool coroutineActive = false;

    protected override void Ini()
    {
        Load();
    }

	public void AddPowerUp(PowerUpType powerUpType)
	{
        int index = -1;
        // An existing entry gains one. A new entry is created only when powerUpData has that type;
        // either way the state is saved and listeners are notified.
        if((index = powerUps.FindIndex(x => x.PowerUpType == powerUpType))!=-1)
        {
            powerUps[index].Amount++;
        }
        else
        {
            // Array.Find returns null when no data matches, and IndexOf of null then gives -1.
            int powerUpIndex = Array.IndexOf(powerUpData, Array.Find(powerUpData, x => x.PowerUpType == powerUpType));
            if(powerUpIndex >= 0)
            {
                PowerUp powerUp = new PowerUp();
                powerUp.PowerUpDataIndex = powerUpIndex;
                powerUp.PowerUpType = powerUpType;
                powerUp.Amount = 1;
                powerUps.Add(powerUp);
                powerUpsCount++;
            }
        }
        Save();
        if (OnPowerUpsUpdated != null)
            OnPowerUpsUpdated();
	}

	public void ActivatePowerUp(PowerUpType powerUpType)
	{
        int index = -1;

        if ((index = powerUps.FindIndex(x => x.PowerUpType == powerUpType)) != -1)
        {
            if (!powerUps[index].Active)
            {
                // Activate refuses entries with Amount below 1. On success listeners are notified
                // here and again below.
                if(Activate(powerUps[index]))
                {
                    if(OnPowerUpsUpdated != null)
                        OnPowerUpsUpdated();
                }
            }
            else
            {
                Debug.LogError("Power Up Activated while still active");
            }
        }

        // The timer starts even if nothing was activated; it then stops after its first tick.
        if (!coroutineActive)
            StartCoroutine("PowerUpTimer");
        
        Save();
        if (OnPowerUpsUpdated != null)
            OnPowerUpsUpdated();
    }

    public bool Activate(PowerUp powerUp)
    {
        if (powerUp.Amount < 1)
            return false;
        
        // RemainingTime is in seconds: DurationHours 0.5 gives 1800.
        powerUp.RemainingTime = (int)(powerUpData[powerUp.PowerUpDataIndex].DurationHours * 3600);
        powerUp.Active = true;

        powerUp.Amount = Mathf.Max(0, powerUp.Amount - 1);

        return true;
    }

	public string GetSerializedPowerUps()
	{
		return SerializeToString.XmlSerializeToString(powerUps);
	}

	public void Save()
	{
		Singleton<Account>.Instance.PowerUpsData.Property = GetSerializedPowerUps();
	}

	public void Load()
	{
        SetSavedPowerUps(Singleton<Account>.Instance.PowerUpsData.Property);
	}

	public void SetSavedPowerUps(string savedPowerUps)
	{
        if (string.IsNullOrEmpty(savedPowerUps))
        {
            powerUps = new List<PowerUp>();
            return;
        }
		// A string that deserializes to null leaves an empty list.
		powerUps = (SerializeToString.XmlDeserializeFromString<List<PowerUp>>(savedPowerUps) ?? new List<PowerUp>());
	    

	    powerUpsCount = powerUps.Count;
        //Carry on with activated power ups that could have expire in the middle of 
        //several game plays
	    for (int i = 0; i < powerUpsCount; i++)
	    {
	        if (powerUps[i].Active)
	        {
	            if (!coroutineActive)
	                StartCoroutine("PowerUpTimer");
	            break;
	        }
	    }
	}

    public bool HasActivePowerUp(PowerUpType powerUpType)
    {
        return powerUps.FindIndex(x => x.PowerUpType == powerUpType && x.Active) != -1;
    }

    public PowerUp GetPowerUp(PowerUpType powerUpType)
    {
        return powerUps.Find(x => x.PowerUpType == powerUpType);
    }

    public int GetPowerUpsCount()
    {
        int total = powerUps.Count;
        int result = 0;
        for (int i = 0; i < total; i++)
        {
            PowerUp powerUp = powerUps[i];
            // Counts only unused stock of inactive entries, so a type that is running contributes
            // nothing even with Amount left.
            if (powerUp.Amount > 0 && !powerUp.Active)
            {
                result += powerUp.Amount;
            }
        }

        return result;
    }

	IEnumerator PowerUpTimer()
	{
        coroutineActive = true;
		WaitForSeconds wfs = new WaitForSeconds(1f);
		bool shouldStayActive = false;
		while(true)
		{
			// Waits first, so the first decrement lands one second after the timer starts.
			yield return wfs;

			shouldStayActive = false;
			// Each active entry loses one second per tick. An entry that expires this tick still
			// marks the loop as active, so that tick saves and the loop ends on the next one.
			for (int i = powerUpsCount - 1; i >= 0; i--)
			{
				if (powerUps[i].Active)
				{
					powerUps[i].RemainingTime--;
					if (powerUps[i].RemainingTime <= 0)
					{
						powerUps[i].Active = false;
                        if (OnPowerUpsUpdated != null)
                            OnPowerUpsUpdated();
                    }
					shouldStayActive = true;
				}
			}
			if(!shouldStayActive)
			{
				break;
			}
			Save ();
		}
        coroutineActive = false;
	}
}
