/*
 * Tracks which level is selected and how far the player has unlocked, and keeps that progress in
 * player prefs. Start loads the unlocked counts and the per-level difficulty lists. Event handlers
 * subscribed in OnEnable then change the selected level or record a mission completion. On
 * completion the handler marks the mission done at the current difficulty and advances the unlock
 * counter; for a campaign's final mission it also writes that difficulty to every level of the
 * campaign. The static helpers at the end share the campaign numbering (1 to 5) and the level
 * range (1 to 23).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Serialize;

/// <summary>
/// Manages which level is selected and which level has been unlocked
/// </summary>
public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it stays null until the first LevelManager wakes.
    /// </summary>
    public static LevelManager Instance;

    /// <summary>
    /// Gets the current level.
    /// </summary>
    /// <value>The current level.</value>
	public int CurrentLevel { get { return currentLevel; } }

	/// <summary>
	/// Selected level number, starting at 1 and changed by the campaign and mission events.
	/// </summary>
	private int currentLevel = 1;
    
    public int UnlockedLevels { get { return unlockedLevels; } }
    /// <summary>
    /// Highest level the player may enter; completing exactly this level raises it by one.
    /// </summary>
    private int unlockedLevels;
    
    private int unlockedLevelsJapanese;

    /// <summary>
    /// Indexed by level number, and each entry is the completed difficulty plus one, so 0 means
    /// nothing is recorded; index 0 is only padding.
    /// </summary>
    protected List<int> _difficultyUnlocked = new List<int>();

    protected List<int> _difficultyUnlockedJapanese = new List<int>();

    // Set when a level is completed for the first time.
    private int lastNewCompletedLevel = -1;

    /// <summary>
    /// Used for singleton
    /// </summary>
    void Awake()
    {
        // A second copy destroys its own GameObject, so only the first instance survives scene
        // loads.
        if (Instance != null)
            Destroy(gameObject);
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }

    public int GetDifficultyUnlocked(int level)
    {
        // A level beyond the stored list has no record and yields 0, for example level 5 when the
        // list holds 3 entries.
        if (level < _difficultyUnlocked.Count)
        {
            return _difficultyUnlocked[level];
        }

        return 0;
    }
    /// <summary>
    /// OnApplicationStart
    /// </summary>
    void Start()
    {
        Load();
    }

    /// <summary>
    /// Mono OnEnable Method
    /// </summary>
    void OnEnable()
    {
        // OnDisable removes these handlers again, so a disabled or destroyed manager receives no
        // further events.
        EventManager.OnMissionComplete += EventManager_OnMissionComplete;
        EventManager.OnSetMission += EventManager_SetMission;
        EventManager.OnSetCampaign += EventManager_SetCampaign;
    }

    void OnDisable()
    {
        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
        EventManager.OnSetMission -= EventManager_SetMission;
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
    }

    /// <summary>
    /// Sets the level to the campaign selected
    /// </summary>
    /// <param name="item">Campaign.</param>
    void EventManager_SetCampaign(int item)
    {
        // item counts from zero, and each case selects the first level of that campaign in
        // GetCampaignLevels, so item 1 selects level 4. Values outside 0 to 4 leave the selection
        // unchanged.
        switch (item + 1)
        {
            case 1:
                currentLevel = 1;
                break;
            case 2:
                currentLevel = 4;
                break;
            case 3:
                currentLevel = 9;
                break;
            case 4:
                currentLevel = 14;
                break;
            case 5:
                currentLevel = 19;
                break;
        }
    }

    /// <summary>
    /// Loads Level Data
    /// </summary>
    protected void Load()
    {
        // Both counters default to 1 when nothing is saved, which leaves the first level open.
        unlockedLevels = SecurePlayerPrefs.GetInt("completedLevel", 1);

        unlockedLevelsJapanese = SecurePlayerPrefs.GetInt("completedLevelJapanese", 1);
        // Keeps the two counters in step only within the first four levels. With 7 and 2 the
        // second becomes min(7, 4) = 4; with 2 and 3 the first becomes 3. Only the in-memory
        // values change here.
        if (unlockedLevelsJapanese < 4 && unlockedLevels > unlockedLevelsJapanese)
        { // Compare to US
            unlockedLevelsJapanese = Mathf.Min(unlockedLevels, 4);
        }
        else if (unlockedLevels < 4 && unlockedLevelsJapanese > unlockedLevels)
        {// If japanse earned then keep.
            unlockedLevels = Mathf.Min(unlockedLevelsJapanese, 4);
        }

        // A null deserialization result falls back to an empty list, so GetDifficultyUnlocked and
        // UnlockedDifficulty index a list and not null.
        _difficultyUnlocked = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlocked", string.Empty)) ?? new List<int>();
        _difficultyUnlockedJapanese = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlockedJapanese", string.Empty)) ?? new List<int>();
    }

    /// <summary>
    /// Sets the level selected
    /// </summary>
    /// <param name="item">Level.</param>
    void EventManager_SetMission(int item)
    {
        currentLevel = item;
    }


    /// <summary>
    /// Event Manager Call Back when a Mission is completed 
    /// </summary>
    void EventManager_OnMissionComplete()
    {
        // Cleared on every completion, so DidJustComplete reflects only this one.
        lastNewCompletedLevel = -1;

        // This read must happen before the completion key is written below. A stored 0 means the
        // mission was never finished at this difficulty, which marks it as newly completed.
        if (PlayerPrefs.GetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 0) == 0)
        {
            lastNewCompletedLevel = LoadInScenes.Instance.CurrentMission;
        }

        // Increment the unlocked level counter if the level has just been completed.
        if (LoadInScenes.Instance.CurrentMission == unlockedLevels && unlockedLevels < 23)
        {
            // With 5 unlocked, finishing mission 5 saves 6; replaying mission 3 changes nothing,
            // and the counter stops at 23, the last level.
            unlockedLevels++;
            SecurePlayerPrefs.SetInt("completedLevel", unlockedLevels);
        }

        // The same first-four-levels sync as in Load, run after the counter may have moved.
        if (unlockedLevelsJapanese < 4 && unlockedLevels > unlockedLevelsJapanese)
        { // Compare to US
            unlockedLevelsJapanese = Mathf.Min(unlockedLevels, 4);
        }
        else if (unlockedLevels < 4 && unlockedLevelsJapanese > unlockedLevels)
        {// If japanse earned then keep.
            unlockedLevels = Mathf.Min(unlockedLevelsJapanese, 4);
        }
        // The empty suffix keeps the key identical to the one read above and to the one in
        // IsLevelCompleted.
        string pref = string.Empty;

        // Save the level completion.
        PlayerPrefs.SetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty + pref, 1);

        // Called on every completion, but it only acts when the mission is the last of its
        // campaign.
        UnlockedDifficulty(LoadInScenes.Instance.CurrentMission, (DifficultyType)LoadInScenes.Instance.Difficulty);

        // Counts completions across sessions.
        PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate", 0) + 1);
    }

    /// <summary>
    /// Checks the mission and campaign held by LoadInScenes. For a campaign's final mission it
    /// stores the difficulty plus one for each level of that campaign, replacing whatever was
    /// stored, and then saves both lists.
    /// </summary>
    public void UnlockedDifficulty(int level, DifficultyType difficulty)
    {
        if (IsLastLevelOfCampaign(LoadInScenes.Instance.CurrentMission, LoadInScenes.Instance.CurrentCampaign))
        {
            // Save Difficulty
            int[] campaign = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);

            // Refers to the same list object as the field, so edits made here are what gets
            // serialized below.
            List<int> difficultyList = _difficultyUnlocked;

            for (int i = 0; i < campaign.Length; i++)
            {
                // Place holders for 0's
                if (campaign[i] + 1 > difficultyList.Count)
                {
                    // Pads with zeros until the level number is a valid index. For campaign 2
                    // (levels 4 to 8) and a 3-entry list, entries 3 to 8 are added.
                    for (int j = difficultyList.Count; j < campaign[i] + 1; j++)
                    {
                        difficultyList.Add(0);
                    }
                }
                if (campaign[i] < difficultyList.Count)
                {
                    // Add Campaign Completion
                    difficultyList[campaign[i]] = (int)difficulty + 1;
                }
                else
                {
                    Debug.LogError("Something went horribly wrong with saving difficulty");
                }
            }
            // Stored as XML strings under the same keys that Load reads back.
            PlayerPrefs.SetString("DifficultyUnlocked", SerializeToString.XmlSerializeToString<List<int>>(_difficultyUnlocked));
            PlayerPrefs.SetString("DifficultyUnlockedJapanese", SerializeToString.XmlSerializeToString<List<int>>(_difficultyUnlockedJapanese));
        }
    }

    public bool DidJustComplete()
    {
        // lastNewCompletedLevel stays -1 until a first-time completion, so this returns false
        // before any.
        if (LoadInScenes.Instance.CurrentMission == lastNewCompletedLevel)
        {
            return true;
        }
        return false;
    }

    #region Static Methods

    public static bool IsLevelCompleted(int level = -1, int difficulty = -1)
    {
        // Negative defaults fall back to the mission and difficulty currently loaded.
        if (level < 0)
        {
            level = LoadInScenes.Instance.CurrentMission;
        }

        if (difficulty < 0)
        {
            difficulty = LoadInScenes.Instance.Difficulty;
        }
        string pref = string.Empty;

        return PlayerPrefs.GetInt("Completed" + level + "Difficulty" + difficulty + pref, 0) == 1;
    }

    public static bool IsLastLevelOfCampaign(int level, int campaign)
    {
        // Each pair is the final entry of the matching GetCampaignLevels array.
        if (campaign == 1 && level == 3 || campaign == 2 && level == 8 || campaign == 3 && level == 13 || campaign == 4 && level == 18 || campaign == 5 && level == 23)
        {
            return true;
        }
        return false;
    }

    public static int[] GetCampaignLevels(int campaign)
    {
        // Campaigns are numbered from 1. An unknown number logs an error and returns an empty
        // array, so callers loop zero times.
        if (campaign == 1)
        {
            return new int[] { 1, 2, 3 };
        }
        else if (campaign == 2)
        {
            return new int[] { 4, 5, 6, 7, 8 };
        }
        else if (campaign == 3)
        {
            return new int[] { 9, 10, 11, 12, 13 };
        }
        else if (campaign == 4)
        {
            return new int[] { 14, 15, 16, 17, 18 };
        }
        else if (campaign == 5)
        {
            return new int[] { 19, 20, 21, 22, 23 };
        }
        Debug.LogError("No campaign levels could be found");
        return new int[0];
    }

    #endregion
}
