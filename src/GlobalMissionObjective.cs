/*
 * Turns a shared list of condition data into live condition objects when Begin is called, choosing
 * the condition class from each entry's ConditionType.
 */
using System;
using System.Collections.Generic;
using WelbeVel;

[Serializable]
public class GlobalMissionObjective : MissionObjective
{
    /// <summary>
    /// The list reference is stored as given, so changes made to it before Begin are picked up.
    /// </summary>
    public GlobalMissionObjective(List<ObjectiveConditionData> _globalConditions) { this.ObjectiveConditionData = _globalConditions; }

    public void Begin()
    {
        // The array matches the data list by index; a ConditionType with no case here leaves its
        // slot null.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];

        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets, ObjectiveConditionData[i].UseSeperateRequiredTargets, ObjectiveConditionData[i].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;
				case ConditionType.ProtectTargets:
                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets);
                    break;
				case ConditionType.TimeLimit:
                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit, ObjectiveConditionData[i].SuccessOnZero);
                    break;
            }
        }
        // The objective is marked active only after the loop has built the conditions.
        active = true;
    }
}
