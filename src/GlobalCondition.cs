/*
 * Mirrors another objective condition inside an objective. Begin subscribes to the wrapped
 * condition's global success and fail events and its update callback, and re-raises each as this
 * condition's own event. The amount, prefixes and suffix are read straight from the wrapped
 * condition. Stop removes the two event handlers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An objective's view of a condition of the mission's global objective: it succeeds or fails
/// when the global condition does, and shows the global condition's text.
/// </summary>
[Serializable]
public class GlobalCondition : ObjectiveCondition
{
    /// <summary>
    /// The wrapped condition; it is never null-checked, so construction needs a non-null one.
    /// </summary>
    private readonly ObjectiveCondition condition;

    public GlobalCondition(ObjectiveCondition _condition)
    {
        condition = _condition;
    }

    public override void Begin()
    {
        condition.GlobalConditionSuccess += OnGlobalSuccess;
        condition.GlobalConditionFail += OnGlobalFail;
        condition.SetConditionUpdatedCallback(OnGlobalChanged, 0);
        base.Begin();
    }

    public override void Stop()
    {
        condition.GlobalConditionSuccess -= OnGlobalSuccess;
        condition.GlobalConditionFail -= OnGlobalFail;
        base.Stop();
    }

    public override int GetConditionAmount()
    {
        return condition.GetConditionAmount();
    }

    public override List<string> GetPrefixes()
    {
        return condition.GetPrefixes();
    }

    public override List<string> GetSuffix()
    {
        return condition.GetSuffix();
    }

    private void OnGlobalSuccess()
    {
        // Checked because nothing may be subscribed yet; invoking a null delegate would throw.
        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }
    }

    private void OnGlobalFail()
    {
        if (ConditionFail != null)
        {
            ConditionFail();
        }
    }

    /// <summary>
    /// The index the wrapped condition reports is dropped; listeners only learn that something
    /// changed.
    /// </summary>
    private void OnGlobalChanged(int index)
    {
        ConditionChanged();
    }
}
