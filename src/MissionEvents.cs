/// <summary>
/// Static hub for mission events. Each event has a matching static method that raises it only when
/// it has at least one subscriber, so raising an event nobody listens to does nothing instead of
/// throwing a NullReferenceException. Because the events are static, subscriptions outlive the
/// subscribing objects, so each subscriber has to unsubscribe itself: Mission does this in
/// OnDisable and the tutorials remove their handlers when disabled or destroyed. Mission raises
/// RegisterMissionData, MissionBegin, ObjectiveComplete and MissionFail, and it listens to the two
/// External events.
/// </summary>
public class MissionEvents {
    //defines types of delegates (function pointers)
    public delegate void Event();
    public delegate void GenericDelegate<T>(T item);
    public delegate T ReturnDelegate<T>(T item);
    public delegate void GenericDoubleDelegate<T,Y>(T item1, Y item2);

    //declare events of the actual event type
    public static event Event OnMissionComplete;
    public static event Event OnObjectiveComplete;
    public static event Event OnMissionFail;
    public static event Event OnMissionBegin;
    public static event Event OnNewObjectiveBegin;
    /// <summary>
    /// Carries two strings, a localisation ID and the default text.
    /// </summary>
    public static event GenericDoubleDelegate<string, string> OnForceObjectiveText;
    public static event Event OnExternalFailMission;
    public static event Event OnExternalCompleteMission;
    public static event GenericDelegate<Mission.MissionData> OnRegisterMissionData;
    public static event Event OnAbort;
    public static event Event OnClearEnableGameObjectsCondition;
    //methods for calling the events

    public static void AbortMission()
    {
        if (OnAbort != null)
        {
            OnAbort();
        }
    }

    public static void MissionComplete() {
        if (OnMissionComplete != null) {
            OnMissionComplete();
        }
    }

    public static void ObjectiveComplete() {
        if (OnObjectiveComplete != null) {
            OnObjectiveComplete();
        }
    }

    public static void MissionFail() {
        if (OnMissionFail != null) {
            OnMissionFail();
        }
    }

    public static void MissionBegin() {
        if (OnMissionBegin != null) {
            OnMissionBegin();
        }
    }

    public static void NewObjectiveBegin() {
        if (OnNewObjectiveBegin != null) {
            OnNewObjectiveBegin();
        }
    }

    public static void ForceObjectiveText(string localiseID, string defaultText) {
        if (OnForceObjectiveText != null) {
            OnForceObjectiveText(localiseID, defaultText);
        }
    }

    /// <summary>
    /// Mission handles this through OnObjectiveFail, which does nothing once every objective has
    /// been completed.
    /// </summary>
    public static void ExternalFailMission() {
        if (OnExternalFailMission != null) {
            OnExternalFailMission();
        }
    }

    /// <summary>
    /// Mission's handler calls OnObjectiveSuccess in a loop while the mission is active, so one
    /// call finishes every remaining objective and ends the mission.
    /// </summary>
    public static void ExternalCompleteMission() {
        if (OnExternalCompleteMission != null) {
            OnExternalCompleteMission();
        }
    }

    public static void RegisterMissionData(Mission.MissionData missionData) {
        if (OnRegisterMissionData != null) {
            OnRegisterMissionData(missionData);
        }
    }

    public static void ClearEnableGameObjectsCondition() {
        if (OnClearEnableGameObjectsCondition != null) {
            OnClearEnableGameObjectsCondition();
        }
    }
}
