/*
 * Reports each object that enters the child trigger through TargetsReachedDestinationChanged;
 * ProtectTargetsCondition subscribes to this to count convoy arrivals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class ConvoyObjective : MissionDestructibles
{
	private List<Transform> completedTargets = new List<Transform>();
	private TriggerObject waypoint;

	public Action<Transform> TargetsReachedDestinationChanged;

	protected override void OnEnable()
	{
		base.OnEnable();

		waypoint = GetComponentInChildren<TriggerObject>();

		if (waypoint != null)
		{
			waypoint.OnTransformEnterEvent += TriggerEnterEvent;
		}
	}

	void TriggerEnterEvent(Transform item)
	{
		// Later entries of the same transform are ignored, so each object is reported once.
		if (completedTargets.Contains(item))
		{
			return;
		}

		completedTargets.Add(item);
		if(TargetsReachedDestinationChanged != null)
		{
			TargetsReachedDestinationChanged(item);
		}
	}
}
