/*
 * Tracks targets that must survive, and may also have to reach a destination, for a protect
 * objective. The constructor gathers all items from the given destructible groups and counts those
 * already destroyed. It also subscribes to each convoy group's arrival event. Between Begin and
 * Stop, each ally or enemy death that matches a target lowers the alive count. The condition fails
 * once that count drops below the required number, and enough arrivals raise success instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using WelbeVel;

[Serializable]
public class ProtectTargetsCondition : ObjectiveCondition
{
	public readonly uint requiredAliveTargets;
	public uint aliveTargets { get; protected set; }

	uint destinationReachedTargets;
	public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

	protected Transform[] targets;
	public readonly MissionDestructibles[] destructibles;

	int groupAmount;
	
	public ProtectTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets)
	{
		requiredAliveTargets = _requiredTargets;
		List<Transform> targetsList = new List<Transform>();
		// Items already destroyed across all groups; they are subtracted so aliveTargets starts
		// from the survivors, for example 5 items with 1 destroyed gives 4.
		uint destructibles = 0;
		for (int i = 0; i < _destructibles.Length; i++)
		{
			destructibles += _destructibles[i].DestroyedItems;
			for (int j = 0; j < _destructibles[i].DestructibleItems.Length; j++)
			{
				targetsList.Add(_destructibles[i].DestructibleItems[j]);
			}

			if(_destructibles[i] is ConvoyObjective)
			{
				var dest = _destructibles[i] as ConvoyObjective;
				dest.TargetsReachedDestinationChanged += TargetsReachedDestination;
			}
		}

		this.targets = targetsList.ToArray();

		aliveTargets = (uint)targets.Length - destructibles;

		this.destructibles = _destructibles;
		groupAmount = _destructibles.Length;
	}

	public override void Begin()
	{
		EventManager.OnAllyKilled += OnTargetKilled;
		EventManager.OnEnemyKilled += OnTargetKilled;

		base.Begin();
		// Fails at once if too few targets were alive when built, for example 4 alive with 5
		// required.
		if (aliveTargets < requiredAliveTargets)
		{
			TargetsDestroyed();
		}
	}

	public override void Stop()
	{
		EventManager.OnAllyKilled -= OnTargetKilled;
		EventManager.OnEnemyKilled -= OnTargetKilled;
		base.Stop();
	}

	void TargetsReachedDestination(Transform target)
	{
		// Arrivals of transforms that are not among this condition's targets are ignored.
		Transform t = Array.Find(targets, x => x == target);
		if(t == null)
		{
			return;
		}
		destinationReachedTargets++;
		// The check is >=, so success is raised on reaching the required count and again on each
		// later arrival.
		if(destinationReachedTargets >= requiredAliveTargets)
		{
			if(GlobalConditionSuccess != null)
			{
				GlobalConditionSuccess();
			}
			if(ConditionSuccess != null)
			{
				ConditionSuccess();
			}
		}
	}

	void OnTargetKilled(Transform targetTransform)
	{
		// Deaths that come while the condition is not active are ignored.
		if (_active)
		{
			for (int i = 0; i < targets.Length; i++)
			{
				// Destroyed target entries can be null, so they are skipped before the comparison.
				if (targets[i] != null && targets[i].transform == targetTransform)
				{
					aliveTargets--;
					ConditionChanged();
					if (aliveTargets < requiredAliveTargets)
					{
						TargetsDestroyed();
					}
				}
			}
		}
	}

	void TargetsDestroyed()
	{
		EventManager.OnAllyKilled -= OnTargetKilled;

		if (GlobalConditionFail != null)
			GlobalConditionFail();
		if (ConditionFail != null)
			ConditionFail();
	}
	
	public override int GetConditionAmount()
	{
		return groupAmount;
	}
	
	public override List<string> GetPrefixes()
	{
		List<string> _prefixes = new List<string>();

		string prefix = string.Empty;
		// The prefix comes from the first group's localised ID, then its description, then a
		// generic localised label.
		if (!string.IsNullOrEmpty(destructibles[0].LocalisedID)) {
			prefix = ScriptLocalization.Get (destructibles [0].LocalisedID) + " ";
		}
		if (!string.IsNullOrEmpty (destructibles [0].Description) && string.IsNullOrEmpty (prefix)) {
			prefix = destructibles [0].Description + " ";
		}
		if (string.IsNullOrEmpty (prefix)) {
			prefix = ScriptLocalization.Get ("Objectives/Protect Targets Objective");
		}
		_prefixes.Add(prefix);

		return _prefixes;
	}
	
	public override List<string> GetSuffix()
	{
		List<string> _suffix = new List<string>();

		// The shown count is capped at the requirement: 6 alive of 4 required shows 4/4 in green,
		// and 3 alive shows 3/4 in orange.
		string deadColorCode = aliveTargets < requiredAliveTargets ? "<color=orange>" : "<color=green>";
		_suffix.Add(deadColorCode + Mathf.Min(aliveTargets, requiredAliveTargets) + "/" + requiredAliveTargets + "</color>");
		
		return _suffix;
	}
}
