using System;
using System.Collections.Generic;

[Serializable]
public class MissionObjective {
    public ObjectiveCondition[] objectiveConditions { get; protected set; }
    public string ObjectiveDescription;
    //a list of object conditions to compare our objective to, 
    //this allows for far more versatility
    [UnityEngine.SerializeField]
    public List<ObjectiveConditionData> ObjectiveConditionData;

    /// <summary>
    /// Returns the number of conditions in the objective
    /// </summary>
    public int ObjectiveConditionCompleteCount() {
        var completeCount = 0;
        foreach (var condition in objectiveConditions) {
            completeCount++;
        }
        return completeCount;
    }

    /// <summary>
    /// Actions used by the Mission class, they are only called
    /// by the objective class itself but the mission class uses
    /// its own local functions to subscribe to these actions
    /// </summary>
    public Action ObjectiveSuccess;
    public Action ObjectiveFail;

    protected bool active;

    /// <summary>
    /// Starts the objective and creates new conditions for
    /// the objective to keep track and constantly updated against
    /// </summary>
    public void Begin(ref GlobalMissionObjective globalObjective) {
        // One slot per data entry; a slot stays null when its condition type matches no case.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];
        var difficultyMultiplier = 1f;
        // Every step of difficulty adds 25% to the destroy-target count. For example, difficulty 2
        // gives a factor of 1.5, so 4 required targets become 6.
        if (WelbeVel.Singleton<LoadInScenes>.Instance != null &&
            WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty > 0)
            difficultyMultiplier += WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty * 0.25f;

        for (var i = 0; i < ObjectiveConditionData.Count; i++) {
            var isAlreadyComplete = false;
            switch (ObjectiveConditionData[i].ConditionType) {
                case ConditionType.DestroyTargets:
                    // The cast to uint truncates, so at difficulty 1 a count of 3 gives 3.75 and
                    // becomes 3.
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles,
                        (uint)((float)ObjectiveConditionData[i].RequiredTargets * difficultyMultiplier),
                        ObjectiveConditionData[i].UseSeperateRequiredTargets,
                        ObjectiveConditionData[i].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;
                case ConditionType.ProtectTargets:
                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles,
                        ObjectiveConditionData[i].RequiredTargets);
                    break;
                case ConditionType.TimeLimit:
                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit,
                        ObjectiveConditionData[i].SuccessOnZero);
                    break;
                case ConditionType.EnableGameObjects:
                    objectiveConditions[i] = new EnableGameObjectsCondition(ObjectiveConditionData[i].EnableGameObjects,
                        ObjectiveConditionData[i].ObjectiveDescriptionKey, ObjectiveConditionData[i].SendMessageString);
                    break;
                case ConditionType.SubscribeToGlobal:
                    var globalConditionIndex = ObjectiveConditionData[i].GlobalIndex;
                    if (globalConditionIndex >= 0) {
                        // Whether the shared condition is already complete is read before it is
                        // begun, so a condition that was met earlier can succeed this objective at
                        // once.
                        isAlreadyComplete = globalObjective.objectiveConditions[globalConditionIndex].Complete;
                        if (globalObjective.objectiveConditions[globalConditionIndex].Active == false)
                            globalObjective.objectiveConditions[globalConditionIndex].Begin();

                        objectiveConditions[i] = new GlobalCondition(globalObjective.objectiveConditions[globalConditionIndex]);
                    }
                    else {
                        // A negative index means no global condition was picked; Begin aborts here
                        // and the conditions after it are never created.
                        throw new Exception("No Global Objective Condition selected!");
                    }
                    break;
                case ConditionType.WatchNarrative:
                    objectiveConditions[i] = new WatchNarrativeCondition(ObjectiveConditionData[i].Narrative);
                    break;
            }

            //only run these methods if our condition type has been initialized, ie not null
            if (objectiveConditions[i] != null) {
                objectiveConditions[i].ConditionSuccess += OnConditionSuccess;
                objectiveConditions[i].ConditionFail += OnConditionFail;
                objectiveConditions[i].Begin();
                // The objective only becomes active if at least one condition was created, so with
                // no data entries UpdateObjective does nothing.
                active = true;

                // A global condition met earlier completes the objective at once; the remaining
                // conditions never begin.
                if (isAlreadyComplete) {
                    objectiveConditions[i].ConditionSuccess();
                    break;
                }
            }
        }
        MissionEvents.NewObjectiveBegin();
    }

    /// <summary>
    /// Updates conditions every frame while the subject is active
    /// </summary>
    public void UpdateObjective() {
        if (active) {
            //loops through all the object conditions and updates each of them
            for (var i = 0; i < objectiveConditions.Length; i++) {
                if (objectiveConditions[i] != null) {
                    objectiveConditions[i].UpdateCondition();
                }
            }
        }
    }

    /// <summary>
    /// Generic delegate to unsubscribe to the methods
    /// in the condition class used by objectives
    /// </summary>
    protected void OnConditionSuccess() {
        for (var i = 0; i < ObjectiveConditionData.Count; i++) {
            if (objectiveConditions[i] != null) {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }
        if (ObjectiveSuccess != null) {
            ObjectiveSuccess();
        }
    }

    /// <summary>
    /// Generic delegate to unsubscribe to the methods
    /// in the condition class used by objectives
    /// </summary>
    protected void OnConditionFail() {
        for (var i = 0; i < ObjectiveConditionData.Count; i++) {
            if (objectiveConditions[i] != null) {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }
        if (ObjectiveFail != null) {
            ObjectiveFail();
        }
    }
}
