/*
 * Tracks kills of the listed destructible groups for one objective. Begin takes each group's
 * transforms and starting destroyed count, then subscribes OnTargetKilled to the enemy and ally
 * kill events. Each kill of a listed transform raises that group's count once and reruns
 * CheckComplete. GetPrefixes and GetSuffix build the objective text: one entry per group, or a
 * single total when counts are not kept per group. On success the handlers are unsubscribed and
 * GlobalConditionSuccess is raised before ConditionSuccess; Stop also unsubscribes.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Succeeds once enough of the listed destructibles are destroyed: the required number in total,
/// or with separate counts the required number of every group. A requirement above what a group
/// holds is capped at its size. The targets are marked on the radar while the condition runs.
/// </summary>
[Serializable]
public class DestroyTargetsCondition : ObjectiveCondition
{
    public readonly MissionDestructibles[] destructibles;

    private readonly uint requiredTargets;
    private readonly bool useSeparateRequiredTargets;
    private readonly uint[] groupRequiredTargets;

    /// <summary>
    /// Per group, the targets read at Begin; null until then, which Destroyed, GroupRequired and
    /// TotalRequired guard against.
    /// </summary>
    private Transform[][] groupTargets;
    private uint[] destroyed;
    /// <summary>
    /// Transforms already counted, so a target reported killed twice, or by both kill events, adds
    /// only once; cleared on each Begin.
    /// </summary>
    private List<Transform> counted = new List<Transform>();

    public DestroyTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets, bool _useSeparateRequiredTargets, uint[] _groupRequiredTargets)
    {
        // Null input becomes an empty array, so the loops below need no null check.
        destructibles = _destructibles ?? new MissionDestructibles[0];
        requiredTargets = _requiredTargets;
        useSeparateRequiredTargets = _useSeparateRequiredTargets;
        groupRequiredTargets = _groupRequiredTargets ?? new uint[0];
    }

    public override void Begin()
    {
        // The groups are read now: missions fill them just before the objective begins.
        groupTargets = new Transform[destructibles.Length][];
        destroyed = new uint[destructibles.Length];
        counted.Clear();
        for (int i = 0; i < destructibles.Length; i++)
        {
            Transform[] items = destructibles[i] != null ? destructibles[i].DestructibleItems : null;
            groupTargets[i] = items ?? new Transform[0];
            // The starting count comes from the group itself and is capped at its size: 7 reported
            // destroyed in a group of 5 starts at 5; a null group starts at 0.
            destroyed[i] = destructibles[i] != null ? Math.Min(destructibles[i].DestroyedItems, (uint)groupTargets[i].Length) : 0;

            for (int j = 0; j < groupTargets[i].Length; j++)
            {
                if (groupTargets[i][j] != null)
                {
                    EventManager.RegisterTargetEnemy(groupTargets[i][j]);
                }
            }
        }

        // Kills on either side are heard; OnTargetKilled keeps only listed transforms.
        EventManager.OnEnemyKilled += OnTargetKilled;
        EventManager.OnAllyKilled += OnTargetKilled;

        base.Begin();
        // Checked once at the start, since the starting counts alone may meet the requirement;
        // with no targets at all both totals are 0 and the requirement is met at once.
        CheckComplete();
    }

    public override void Stop()
    {
        EventManager.OnEnemyKilled -= OnTargetKilled;
        EventManager.OnAllyKilled -= OnTargetKilled;
        base.Stop();
    }

    /// <summary>
    /// Counts groups; with none it is 0 while GetPrefixes still returns the generic text.
    /// </summary>
    public override int GetConditionAmount()
    {
        return destructibles.Length;
    }

    public override List<string> GetPrefixes()
    {
        List<string> prefixes = new List<string>();
        for (int i = 0; i < destructibles.Length; i++)
        {
            string prefix = string.Empty;
            // Text falls back from the localised ID to the description to the generic objective
            // text; the first two get a trailing space, the generic one none.
            if (destructibles[i] != null && !string.IsNullOrEmpty(destructibles[i].LocalisedID))
            {
                prefix = ScriptLocalization.Get(destructibles[i].LocalisedID) + " ";
            }
            if (string.IsNullOrEmpty(prefix) && destructibles[i] != null && !string.IsNullOrEmpty(destructibles[i].Description))
            {
                prefix = destructibles[i].Description + " ";
            }
            if (string.IsNullOrEmpty(prefix))
            {
                prefix = ScriptLocalization.Get("Objectives/Destroy Targets Objective");
            }
            prefixes.Add(prefix);
        }
        if (prefixes.Count == 0)
        {
            prefixes.Add(ScriptLocalization.Get("Objectives/Destroy Targets Objective"));
        }
        return prefixes;
    }

    public override List<string> GetSuffix()
    {
        List<string> suffix = new List<string>();
        // One progress entry per group when counted separately, else a single total entry.
        if (useSeparateRequiredTargets)
        {
            for (int i = 0; i < destructibles.Length; i++)
            {
                suffix.Add(Progress(Destroyed(i), GroupRequired(i)));
            }
        }
        else
        {
            suffix.Add(Progress(TotalDestroyed(), TotalRequired()));
        }
        return suffix;
    }

    private void OnTargetKilled(Transform item)
    {
        if (!_active || item == null || counted.Contains(item))
        {
            return;
        }

        for (int i = 0; i < groupTargets.Length; i++)
        {
            // Only the first group holding the transform is counted.
            if (Array.IndexOf(groupTargets[i], item) >= 0)
            {
                counted.Add(item);
                // The cap keeps a group that started full from counting past its size.
                if (destroyed[i] < groupTargets[i].Length)
                {
                    destroyed[i]++;
                }
                ConditionChanged();
                CheckComplete();
                return;
            }
        }
    }

    private void CheckComplete()
    {
        if (!_active)
        {
            return;
        }

        bool done;
        if (useSeparateRequiredTargets)
        {
            done = true;
            for (int i = 0; i < destructibles.Length; i++)
            {
                if (Destroyed(i) < GroupRequired(i))
                {
                    done = false;
                    break;
                }
            }
        }
        else
        {
            done = TotalDestroyed() >= TotalRequired();
        }

        if (!done)
        {
            return;
        }

        // Unsubscribed on success so later kills neither count nor raise success again.
        EventManager.OnEnemyKilled -= OnTargetKilled;
        EventManager.OnAllyKilled -= OnTargetKilled;

        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }
        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }
    }

    private uint Destroyed(int group)
    {
        // Returns 0 before Begin or for an index past the groups.
        return destroyed != null && group < destroyed.Length ? destroyed[group] : 0;
    }

    /// <summary>
    /// The group's own requirement, or all of it when none is given; never more than it holds.
    /// </summary>
    private uint GroupRequired(int group)
    {
        uint size = groupTargets != null && group < groupTargets.Length ? (uint)groupTargets[group].Length : 0;
        // Example: a group of 5 with requirement 0, or with no entry at this index, needs 5; with
        // 8 it needs 5; with 3 it needs 3.
        uint required = group < groupRequiredTargets.Length && groupRequiredTargets[group] > 0 ? groupRequiredTargets[group] : size;
        return Math.Min(required, size);
    }

    private uint TotalDestroyed()
    {
        uint total = 0;
        for (int i = 0; i < destructibles.Length; i++)
        {
            total += Destroyed(i);
        }
        return total;
    }

    /// <summary>
    /// The required number, or every target when none is given; never more than there are.
    /// </summary>
    private uint TotalRequired()
    {
        uint available = 0;
        if (groupTargets != null)
        {
            for (int i = 0; i < groupTargets.Length; i++)
            {
                available += (uint)groupTargets[i].Length;
            }
        }
        // Example: groups of 3 and 4 give 7 available; requiredTargets 0 needs 7, 10 needs 7, 5
        // needs 5, which any 5 kills across both groups meet.
        uint required = requiredTargets > 0 ? requiredTargets : available;
        return Math.Min(required, available);
    }

    private static string Progress(uint done, uint required)
    {
        string color = done < required ? "<color=orange>" : "<color=green>";
        // The shown count is capped: 5 of 3 reads green 3/3, 2 of 3 reads orange 2/3.
        return color + Math.Min(done, required) + "/" + required + "</color>";
    }
}
