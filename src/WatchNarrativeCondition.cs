/*
 * Succeeds when a tutorial chapter finishes. Begin shows the chapter and sets its completion
 * callback, which raises success and hides the chapter, and Stop resets the time scale to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Tutorial;

[Serializable]
public class WatchNarrativeCondition : ObjectiveCondition
{
	private TutorialChapter narrative;

	public WatchNarrativeCondition(TutorialChapter _narrative)
	{
		narrative = _narrative;
	}

	public override void Begin()
	{
		narrative.OnComplete = Stop;
		narrative.gameObject.SetActive(true);
		// This assignment replaces the previous one, so finishing the chapter calls
		// NarrativeComplete.
		narrative.OnComplete = NarrativeComplete;
		base.Begin();
	}

	public override void Stop()
	{
        EventManager.ChangeTimeScale(1f, true);
        base.Stop();
	}

	void NarrativeComplete()
	{
        if (GlobalConditionSuccess != null)
            GlobalConditionSuccess();

		if (ConditionSuccess != null)
            ConditionSuccess();

		// The chapter is hidden only after the success handlers have run.
		narrative.gameObject.SetActive(false);
	}

	public override List<string> GetPrefixes()
	{
        return new List<string>() { I2.Loc.ScriptLocalization.Get("Objectives/Reach Destination Objective") };
	}
	
	public override List<string> GetSuffix()
	{
		return new List<string>() { "" };
	}
}
