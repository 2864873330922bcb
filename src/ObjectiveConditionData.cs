/*
 * Holds the Inspector settings for one objective condition, grouped by header, where ConditionType
 * decides which groups apply; the target list and required count sit in private serialized fields
 * exposed through properties.
 */
using System;
using UnityEngine;

/// <summary>
/// The Inspector settings of one objective condition; which fields count depends on
/// ConditionType.
/// </summary>
[Serializable]
public class ObjectiveConditionData
{
    public ConditionType ConditionType;

    [Header("Destroy / protect targets")]
    [SerializeField] private MissionDestructibles[] destructibles = new MissionDestructibles[0];
    [SerializeField] private uint requiredTargets;
    [Tooltip("Count the required targets per group instead of in total.")]
    public bool UseSeperateRequiredTargets;
    /// <summary>
    /// One count per group, used in place of RequiredTargets when UseSeperateRequiredTargets is
    /// set.
    /// </summary>
    public uint[] GroupRequiredTargets = new uint[0];

    [Header("Reach destination")]
    public Transform Destination;

    [Header("Time limit")]
    public float TimeLimit;
    public bool SuccessOnZero;

    [Header("Enable game objects")]
    public GameObject[] EnableGameObjects = new GameObject[0];
    public string ObjectiveDescriptionKey;
    public string SendMessageString;

    [Header("Subscribe to global")]
    public int GlobalIndex = -1;

    [Header("Watch narrative")]
    public WelbeVel.Tutorial.TutorialChapter Narrative;

    [Header("Spawners")]
    public string SpawnerTag;

    public MissionDestructibles[] Destructibles
    {
        get { return destructibles; }
        set { destructibles = value; }
    }

    public uint RequiredTargets
    {
        get { return requiredTargets; }
        set { requiredTargets = value; }
    }
}
