/*
 * Succeeds when the player enters a trigger sphere on a destination transform. Begin activates the
 * destination, adds a TriggerObject with radius 125 on the PlayerTriggers layer and registers the
 * destination with EventManager. The first entry raises success and unregisters the destination.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using WelbeVel;

[Serializable]
public class ReachDestinationCondition : ObjectiveCondition
{
	public Transform targetDestination;
	TriggerObject triggerObject;
	float triggerRadius = 125;

	public ReachDestinationCondition(Transform _targetDestination)
	{
		targetDestination = _targetDestination;
	}

	public override void Begin()
	{
		targetDestination.gameObject.SetActive(true);
		// Each Begin call adds a new TriggerObject component to the destination.
		triggerObject = targetDestination.gameObject.AddComponent<TriggerObject>();
		triggerObject.SetLayer(LayerMask.NameToLayer("PlayerTriggers"));
		triggerObject.SetRadius(triggerRadius);
		triggerObject.OnTriggerEnterEvent += DestinationReached;

		EventManager.RegisterDestination(targetDestination);

        base.Begin();
	}

	public override void Stop()
	{
		// Stop uses the trigger created in Begin, so Begin must have run first or triggerObject is
		// null.
		triggerObject.OnTriggerEnterEvent -= DestinationReached;
		EventManager.UnregisterDestination(targetDestination);
        triggerObject.gameObject.SetActive(false);
        base.Stop();
    }

	void DestinationReached()
	{
		// Unsubscribing first stops later entries from raising success again.
		triggerObject.OnTriggerEnterEvent -= DestinationReached;

		if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }
		
		if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }

        EventManager.UnregisterDestination(targetDestination);
    }

    public override List<string> GetPrefixes()
    {
        return new List<string>() { ScriptLocalization.Get("Story Objectives/Reach Checkpoint") };
    }
	
	public override List<string> GetSuffix()
	{
		return new List<string>() { "" };
	}
}
