using System;
using System.Collections.Generic;

/// <summary>
/// One condition of a mission objective (destroy these, reach that, survive so long). A
/// condition reports through its actions: ConditionSuccess/ConditionFail to the objective that
/// holds it, GlobalConditionSuccess/GlobalConditionFail to objectives that subscribe to it as a
/// global condition. It is Complete once it has succeeded.
/// </summary>
[Serializable]
public abstract class ObjectiveCondition
{
    public Action ConditionSuccess;
    public Action ConditionFail;
    public Action GlobalConditionSuccess;
    public Action GlobalConditionFail;

    protected bool _active;

    private bool complete;
    private Action<int> conditionUpdated;
    private int conditionIndex;

    protected ObjectiveCondition()
    {
        ConditionSuccess += MarkComplete;
        GlobalConditionSuccess += MarkComplete;
    }

    public bool Active
    {
        get { return _active; }
    }

    public bool Complete
    {
        get { return complete; }
    }

    public virtual void Begin()
    {
        _active = true;
    }

    public virtual void Stop()
    {
        _active = false;
    }

    /// <summary>
    /// Called every frame while the objective runs; conditions that count time override it.
    /// </summary>
    public virtual void UpdateCondition()
    {
    }

    /// <summary>
    /// How many lines the condition shows (one per target group).
    /// </summary>
    public virtual int GetConditionAmount()
    {
        return 1;
    }

    public virtual List<string> GetPrefixes()
    {
        return new List<string>() { string.Empty };
    }

    public virtual List<string> GetSuffix()
    {
        return new List<string>() { string.Empty };
    }

    /// <summary>
    /// The callback gets the index whenever the condition's progress changes.
    /// </summary>
    public void SetConditionUpdatedCallback(Action<int> callback, int index)
    {
        conditionUpdated = callback;
        conditionIndex = index;
    }

    protected void ConditionChanged()
    {
        if (conditionUpdated != null)
        {
            conditionUpdated(conditionIndex);
        }
    }

    private void MarkComplete()
    {
        complete = true;
    }
}
