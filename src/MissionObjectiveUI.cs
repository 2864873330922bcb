/*
 * Shows the current mission objective's text in one shared Text field, driven by mission events.
 * When a new objective begins, it finds the Mission once and takes only the first objective
 * condition. It registers for that condition's updates and writes the condition's first prefix
 * string. A forced-text event can replace that text with a localized string or a fallback. The
 * object holding the text is hidden whenever the text is empty or one character long.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class MissionObjectiveUI : MonoBehaviour
{
    public UnityEngine.UI.Text ObjectiveText;
    public GameObject ObjectiveTextPrefab;
    protected Mission _mission;
    protected Transform _player;
    protected int _textIndex;
    protected List<UnityEngine.UI.Text> _objective = new List<UnityEngine.UI.Text>();

    public float DistanceTweak;

    private List<Objective> objectives = new List<Objective>();


    ////////////////////
    // CONTROL EVENTS //
    ////////////////////

    protected virtual void Awake()
    {
        MissionEvents.OnNewObjectiveBegin += this.MissionEvents_OnObjectiveComplete;
        MissionEvents.OnForceObjectiveText += this.MissionEvents_OnForceObjectiveText;
        EventManager.OnRegisterPlayer += this.OnRegisterPlayer;
    }

    protected void OnDestroy()
    {
        MissionEvents.OnNewObjectiveBegin -= this.MissionEvents_OnObjectiveComplete;
        MissionEvents.OnForceObjectiveText -= this.MissionEvents_OnForceObjectiveText;
        EventManager.OnRegisterPlayer -= this.OnRegisterPlayer;
    }

    protected void OnRegisterPlayer(Transform trans)
    {
        _player = trans;
    }

    private void MissionEvents_OnForceObjectiveText(string localiseID, string defaultText)
    {
        string text = string.Empty;
        // A null or empty localization id skips the lookup, and a missing translation also falls
        // back to defaultText.
        if (!string.IsNullOrEmpty(localiseID))
        {
            text = ScriptLocalization.Get(localiseID);
        }
        if (string.IsNullOrEmpty(text))
        {
            text = defaultText;
        }
        // Before the first objective begins, or when it has no conditions, objectives is empty
        // and the shared objective text field is written directly.
        Objective objective = objectives.Count > 0 ? objectives[0] : new Objective { text = ObjectiveText };
        // Visible only for text of two or more characters: "Go" shows, "-" hides.
        ObjectiveTextPrefab.SetActive((!string.IsNullOrEmpty(text)) && (text.Length > 1));
        objective.text.text = text;
    }

    protected UnityEngine.UI.Text GetTextField()
    {
        UnityEngine.UI.Text text = GetTextField(_textIndex);
        _textIndex++;
        return text;
    }

    /// <summary>
    /// Every index returns the same ObjectiveText, so GetTextField only moves _textIndex forward.
    /// </summary>
    protected UnityEngine.UI.Text GetTextField(int index)
    {
        return ObjectiveText;
    }

    protected void TurnOffAllTextField()
    {
        foreach (var txt in _objective)
        {
            if (txt != null)
            {
                txt.gameObject.SetActive(false);
            }
        }

        // Resets the index that GetTextField moves forward.
        _textIndex = 0;
    }

    private void MissionEvents_OnObjectiveComplete()
    {
        this.OnObjectiveBegin();
    }

    protected virtual void OnObjectiveBegin()
    {
        // Find the mission if we can't
        if (_mission == null)
        {
            // Looked up once and reused for later objectives.
            _mission = FindObjectOfType<Mission>();
        }

        TurnOffAllTextField();

        List<ObjectiveConditionData> conditions = _mission.CurrentMissionObjective.ObjectiveConditionData;
        objectives.Clear();
        Objective objective = new Objective();
        objective.text = ObjectiveText;

        // With no conditions the list stays empty, so forced text writes to ObjectiveText
        // directly.
        if (_mission.CurrentMissionObjective.objectiveConditions.Length == 0)
            return;
        
            objective.condition = _mission.CurrentMissionObjective.objectiveConditions[0];
            // Index 0 is registered, so the callback's argument points at the only entry in
            // objectives.
            objective.condition.SetConditionUpdatedCallback(OnConditionUpdated, 0);
            objective.amount = objective.condition.GetConditionAmount();
            objective.prefix = objective.condition.GetPrefixes();
            objectives.Add(objective);
        OnConditionUpdated(0);
    }

    void OnConditionUpdated(int index)
    {
        Objective objective = objectives[index];
        ObjectiveConditionData condition = _mission.CurrentMissionObjective.ObjectiveConditionData[index];
        // Only the first prefix entry is shown.
        string text = objective.prefix[0];
        ObjectiveTextPrefab.SetActive((!string.IsNullOrEmpty(text)) && (text.Length > 1));
        objective.text.text = text;
    }

    /// <summary>
    /// Per-condition display state: the target Text, the condition it tracks, its prefixes and its
    /// amount.
    /// </summary>
    public class Objective
    {
        public UnityEngine.UI.Text text;
        public List<UnityEngine.UI.Text> texts;
        public List<string> prefix;
        public ObjectiveCondition condition;
        public int amount;
    }
}
