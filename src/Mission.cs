using UnityEngine;
using System.Collections.Generic;
using System;

public class Mission : MonoBehaviour {
    public int CurrentObjectiveIndex { get; protected set; }
    public MissionObjective CurrentMissionObjective {
        get {
            // Past the last objective this returns null rather than throwing, so callers must
            // handle null once the mission has completed.
            if (CurrentObjectiveIndex < Objectives.Count) {
                return Objectives[CurrentObjectiveIndex];
            } else {
                return null;
            }
        }
    }
    public int TotalObjectives {
        get {
            if (Objectives == null) {
                return 0;
            }
            return Objectives.Count;
        }
    }
    public bool IsActive {
        get {
            return active;
        }
    }
    public int GetMissionNumber {
        get {
            return (int)MissionNumber;
        }
    }

    /// <summary>
    /// Raised after every objective success, including the final one that ends the mission, and
    /// after the index has already advanced.
    /// </summary>
    public Action ObjectiveSuccess;

    [SerializeField]
    protected MissionDataObject Data;

    [SerializeField]
    protected uint MissionNumber = 1;
    [SerializeField]
    protected List<MissionObjective> Objectives = new List<MissionObjective>();
    [SerializeField]
    protected List<ObjectiveConditionData> GlobalConditions = new List<ObjectiveConditionData>();
    private GlobalMissionObjective globalObjective;

    private bool active;

    /// <summary>
    /// Hooks up game events for when the player either gets killed or the mission is completed manually
    /// </summary>
    protected virtual void OnEnable() {
        // Player death and an external fail request both take the same path, failing whatever
        // objective is current.
        EventManager.OnPlayerKilled += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission += MissionEvents_OnCompleteMission;
    }

    protected virtual void OnDisable() {
        EventManager.OnPlayerKilled -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission -= MissionEvents_OnCompleteMission;
    }

    /// <summary>
    /// Calls the OnObjectiveFail method (shuts down the mission)
    /// </summary>
    private void MissionEvents_OnExternalFailMission() {
        OnObjectiveFail();
    }

    /// <summary>
    /// Calls the OnObjectiveSuccess method repeatedly until all the objectives are complete
    /// </summary>
    private void MissionEvents_OnCompleteMission() {	
        // Each call advances one objective and starts the next, so this loop finishes every
        // remaining objective in turn until the last one clears active.
        while (active) {
            OnObjectiveSuccess();
        }
    }

    /// <summary>
    /// Initialize and setup everything for the mission
    /// </summary>
    protected virtual void Start() {
        //declares the event information variables then passes them into an event call
        string missionTitle = string.Empty;
        string missionDescription = string.Empty;
        MissionReward reward = new MissionReward();
        // The same empty reward object is passed for all three difficulties, so changing one of
        // them changes all three.
        MissionEvents.RegisterMissionData(new MissionData(missionTitle, missionDescription, MissionNumber, reward, reward, reward));

        //Lists and start the objective index
        CurrentObjectiveIndex = 0;
        // The global objective has to begin before the first objective, because SubscribeToGlobal
        // conditions index into its condition list inside Begin.
        globalObjective = new GlobalMissionObjective(GlobalConditions);
        globalObjective.Begin();
        StartCurrentObjective();
        // This is set only after the first objective has begun, so Update does not tick an
        // objective that has not been set up.
        active = true;
        MissionEvents.MissionBegin();
    }

    [System.Serializable]
    public class MissionReward {
        [SerializeField]
        public int SoftCurrencyReward;
        [SerializeField]
        public int HardCurrencyReward;

        public MissionReward() { }

        public MissionReward(int soft, int hard) {
            SoftCurrencyReward = soft;
            HardCurrencyReward = hard;
        }
    }

    public class MissionData {
        public readonly string MissionTitle;
        public readonly string MissionDescription;
        public readonly uint MissionNumber;
        public readonly MissionReward EasyReward;
        public readonly MissionReward NormalReward;
        public readonly MissionReward HardReward;

        public MissionData(string missionTitle, string missionDescription, uint missionNumber, MissionReward easyReward, MissionReward normalReward, MissionReward hardReward) {
            MissionTitle = missionTitle;
            MissionDescription = missionDescription;
            MissionNumber = missionNumber;
            EasyReward = easyReward;
            NormalReward = normalReward;
            HardReward = hardReward;
        }

        /// <summary>
        /// Difficulty 0, 1 and 2 map to easy, normal and hard; any other value gets a fresh zero
        /// reward.
        /// </summary>
        public MissionReward GetDifficultyReward(int difficulty) {
            switch (difficulty) {
                case 0:
                    return EasyReward;
                case 1:
                    return NormalReward;
                case 2:
                    return HardReward;
                default:
                    return new MissionReward();
            }
        }
    }

    /// <summary>
    /// Update this instance (should the mission be active)
    /// Update the current objective of the mission
    /// </summary>
    private void Update() {
        // This relies on active turning false as soon as the index moves past the end, since the
        // indexing below would otherwise throw.
        if (active) {
            Objectives[CurrentObjectiveIndex].UpdateObjective();
            globalObjective.UpdateObjective();
        }
    }

    /// <summary>
    /// Initialises the objective and hooks it up
    /// to the only action that is directly called from the objective class,
    /// (being the OnObjectiveSuccess and fail methods)
    /// </summary>
    private void StartCurrentObjective() {
        // The global objective is passed by ref because objectives read its conditions and may
        // begin them. The handlers come first: an objective can complete inside Begin.
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess += OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail += OnObjectiveFail;
        Objectives[CurrentObjectiveIndex].Begin(ref globalObjective);
    }

    /// <summary>
    /// Only called by the objective class, effectively acting as an alarm
    /// to notify mission class that the player has completed an objective
    /// </summary>
    private void OnObjectiveSuccess() {
        //unhook method
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        // Both handlers are removed before the index moves, while the index still refers to the
        // objective that fired.
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        CurrentObjectiveIndex++;

        //checks if we have reached last objective in array
        if (CurrentObjectiveIndex < Objectives.Count) {
            Debug.Log("OBJECTIVE " + CurrentObjectiveIndex + " COMPLETE");
            MissionEvents.ObjectiveComplete();
            StartCurrentObjective();
        } else {
            Debug.Log("MISSION COMPLETE");
            // Only PreMissionComplete is raised here; MissionEvents.MissionComplete is not called
            // on this path.
            active = false;
            EventManager.PreMissionComplete();
        }

        if (ObjectiveSuccess != null) {
            ObjectiveSuccess();
        }
    }

    /// <summary>
    /// Only called by the objective class, effectively acting as an alarm
    /// to notify mission class that the player failed an objective
    /// </summary>
    private void OnObjectiveFail() {
        if (CurrentObjectiveIndex >= Objectives.Count) return;
        //unhook method
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        // The index is left unchanged on failure, so CurrentMissionObjective still returns the
        // objective that failed.
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;
        Debug.Log("MISSION FAIL");
        MissionEvents.MissionFail();
        active = false;
    }

    /// <summary>
    /// Gets all the set spawner tags for the mission.
    /// 
    /// This is used by the spawner system to only spawn
    /// entities under situations only needed in the mission.
    /// </summary>
    /// <returns>The spawner tags.</returns>
    public string[] GetSpawnerTags() {
        List<string> spawnerTags = new List<string>();

        for (int i = 0; i < GlobalConditions.Count; i++) {
            spawnerTags.Add(GlobalConditions[i].SpawnerTag);
        }

        for (int i = 0; i < Objectives.Count; i++) {
            for (int j = 0; j < Objectives[i].ObjectiveConditionData.Count; j++) {
                spawnerTags.Add(Objectives[i].ObjectiveConditionData[j].SpawnerTag);
            }
        }

        return spawnerTags.ToArray();
    }
}
