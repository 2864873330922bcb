/*
 * Health for enemy ships. It resets crew to 50 and re-raises health, sail and crew changes as
 * plain Action events. On death it reports the kill and sinks the ship. Sinking disables movement,
 * weapons and colliders and runs the Death component; when that completes, the colliders are
 * re-enabled and the ship is destroyed.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class EnemyHealth : Health
{
    public System.Action OnHealthChangedEvent;
    public System.Action OnSailsIntegrityChangedEvent;
    public System.Action OnCrewChangedEvent;

    private Collider[] shipColliders;

    public override void ResetHealth()
    {
        base.ResetHealth();

        // Set after the base reset so the value 50 wins.
        currentCrew = 50f;
    }


    protected override void Death()
    {
        base.Death();
 
        EventManager.EnemyKilled(transform);

        SinkShip();

        // Removes the child IsShipVisible component once the ship is dead.
        Destroy(GetComponentInChildren<IsShipVisible>());
    }

	protected override void OnHealthChanged()
	{
		base.OnHealthChanged();

		// Subscribers run after the base handler.
		if (OnHealthChangedEvent != null)
		{
			OnHealthChangedEvent();
		}
	}

	protected override void OnSailsIntegrityChanged()
	{
		base.OnSailsIntegrityChanged();

		if (OnSailsIntegrityChangedEvent != null)
		{
			OnSailsIntegrityChangedEvent();
		}
	}

	protected override void OnCrewChanged()
	{
		base.OnCrewChanged();

		if (OnCrewChangedEvent != null)
		{
			OnCrewChangedEvent();
		}
	}

    #region Sinking
    private void SinkShip()
    {
        GetComponent<CharacterShip>().enabled = false;

        // Every Fireable on this object is disabled, so none of its weapons keep firing while
        // sinking.
        Fireable[] f = GetComponents<Fireable>();

        for(int i = 0; i < f.Length; i++)
        {
            f[i].enabled = false;
        }

        DisableColliders();
        // SinkComplete is the callback run when DoDeath finishes.
        GetComponent<Death>().DoDeath(SinkComplete);
    }

    public void DisableColliders()
    {
        // Cached here for SinkComplete, so DisableColliders must run before it.
        shipColliders = GetComponentsInChildren<Collider>();
        for(int i = 0; i < shipColliders.Length; i++)
        {
            shipColliders[i].enabled = false;
        }
    }

    private void SinkComplete()
    {
        // re enable boxcolliders so that you can loot!
        for (int i = 0; i < shipColliders.Length; i++)
        {
            // Entries may have been destroyed while the ship was sinking.
            if(shipColliders[i] != null)
            {
                shipColliders[i].enabled = true;
            }
        }

        Destroy(gameObject);
    }
    #endregion
}
