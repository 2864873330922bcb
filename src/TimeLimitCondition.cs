/*
 * Counts down from a time limit on each update and, on reaching zero, reports success or failure
 * depending on successOnZero. It also gives the HUD a coloured mm:ss readout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

[Serializable]
public class TimeLimitCondition : ObjectiveCondition
{
	public float RemainingTime { get { return remainingTime; } }
	
	protected readonly float timeLimit;
	protected readonly bool successOnZero;
	protected float remainingTime;

	public TimeLimitCondition(float _timeLimit, bool _successOnZero)
	{
		timeLimit = _timeLimit;
		successOnZero = _successOnZero;
	}

	public override void Begin()
	{
		// The countdown restarts from the full limit on every Begin.
		remainingTime = timeLimit;
		base.Begin();
	}

	public override void Stop()
	{
		base.Stop();
	}

	public override void UpdateCondition()
	{
		base.UpdateCondition();

		int _previousSeconds = (int)remainingTime;
		remainingTime -= Time.deltaTime;

		// If successOnZero is true but the success handler is null, the else branch calls the fail
		// handler instead.
		if (remainingTime <= 0)
        {
            if (successOnZero && GlobalConditionSuccess != null)
                GlobalConditionSuccess();
            else if (GlobalConditionFail != null)
                GlobalConditionFail();

			if (successOnZero && ConditionSuccess != null)
                ConditionSuccess();
            else if (ConditionFail != null)
                ConditionFail();

			// Clamped so the readout never shows negative time.
			remainingTime = 0;
        }

		ConditionChanged();

	}

	public override List<string> GetPrefixes()
	{
		return new List<string>() { I2.Loc.ScriptLocalization.Get("Objectives/Time Limit Objective") };
	}
	
	public override List<string> GetSuffix()
	{
		List<string> _suffix = new List<string>();
		
		// A default DateTime plus the remaining whole seconds gives minutes and seconds: 75.9 s
		// becomes 75 and shows 01:15, and past 59:59 the minute field wraps back to 00.
		System.DateTime now = new DateTime();
		now = now.AddSeconds((long)RemainingTime);

        string result;
        // Under 15 seconds the readout turns red instead of orange.
        if (RemainingTime < 15f)
        {
            result = " <color=red>" + string.Format("{0:D2}:{1:D2}", now.Minute, now.Second) + "</color>";
        }
        else
        {
            result = " <color=orange>" + string.Format("{0:D2}:{1:D2}", now.Minute, now.Second) + "</color>";
        }
        _suffix.Add(result);

		return _suffix;
	}
}
