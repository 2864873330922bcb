/*
 * Drives the mission selection screen: episode pages, one button per mission, and a difficulty
 * toggle group. Each enable or faction change re-reads the unlocked level count, enables the
 * buttons up to it and jumps to the page holding that mission. Whatever route picks a mission, it
 * ends in SetMission, which stores the 1-based selectedLevel, raises the mission event, then
 * recomputes which difficulties are unlocked and completed, stepping the stored difficulty down
 * when the chosen one is unavailable. StartMission loads gameplay only if selectedLevel is within
 * the unlocked count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.UI;
using I2.Loc;

public class CanPlayMission : MonoBehaviour
{
    public List<UIButton> buttons = new List<UIButton>();

    /// <summary>
    /// Number of unlocked levels, read from LevelManager in Initialize; buttons below this count
    /// are enabled.
    /// </summary>
    private int currentLevel;

    /// <summary>
    /// Button of the previous selection; SetMission sets its Selected flag back to true.
    /// </summary>
    private UIButton lastButton;

    public UIToggleGroup DifficultyToggleGroup;

    protected UISwitchMenu _switchMenu;

    [Header("UI")]
    public Text EpisodeNumber;

    [Space]
    public GameObject NormalCompleted;
    public GameObject HardCompleted;
    public GameObject VeteranCompleted;

    public GameObject HardLocked;
    public GameObject VeteranLocked;

    public UIButton HardButton;
    public UIButton VeteranButton;

    protected virtual void Awake()
    {
        _switchMenu = GetComponent<UISwitchMenu>();
        _switchMenu.OnIndexChanged.AddListener(OnMenuChanged);

        if (DifficultyToggleGroup != null)
        {
            DifficultyToggleGroup.OnSelected += OnDifficultyChanged;
        }
    }

    void OnEnable()
    {
        Initialize();

        EventManager.OnFactionChanged += EventManager_OnFactionChanged;
    }

    void OnDisable()
    {
        EventManager.OnFactionChanged -= EventManager_OnFactionChanged;
    }

    void EventManager_OnFactionChanged(int item)
    {
        Initialize();
    }

    void Initialize()
    {
        currentLevel = LevelManager.Instance.UnlockedLevels;

        SetButtonsActive();
        SetButtonsOnClickEvents();

        SetEpisode(currentLevel);

        // The toggle group is synced to the difficulty stored in LoadInScenes rather than reset.
        DifficultyToggleGroup.SelectedIndex = Singleton<LoadInScenes>.Instance.Difficulty;
    }

    /// <summary>
    /// Pages hold missions 1-3, 4-8, 9-13, 14-18 and 19 onward; example: currentLevel 6 selects
    /// page 1 and mission index 5, that is mission 6.
    /// </summary>
    protected void SetEpisode(int currentLevel)
    {
        if (currentLevel < 4)
        {
            _switchMenu.SetSelection(0);
        }
        else if (currentLevel < 9)
        {
            _switchMenu.SetSelection(1);
        }
        else if (currentLevel < 14)
        {
            _switchMenu.SetSelection(2);
        }
        else if (currentLevel < 19)
        {
            _switchMenu.SetSelection(3);
        }
        else
        {
            _switchMenu.SetSelection(4);
        }

        SetMission(currentLevel - 1);
    }

    protected void SetButtonsOnClickEvents()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            // Copied per iteration so each listener captures its own index instead of the shared
            // loop variable.
            int tempInt = i;
            buttons[i].onClick.AddListener(() => SetMission(tempInt));
        }
    }

    protected void OnMenuChanged(int index)
    {
        RectTransform menu = _switchMenu.Menus[index];
        EventManager.SetCampain(index);

        if (EpisodeNumber != null)
        {
            EpisodeNumber.text = I2.Loc.ScriptLocalization.Get("Missions Screen/Episode Text").Replace("%", (index+1).ToString());
        }

        // Mission is 0-based and the clamp keeps the selection inside the page's range. Example:
        // currentLevel 2 gives Mission 1; opening page 2 clamps it to 3, selecting mission 4,
        // which StartMission then refuses to load while only 2 levels are unlocked.
        int Mission = currentLevel - 1;

        switch (index + 1)
        {
            case 1:
                SetMission(Mathf.Clamp(Mission, 0, 2));
                break;
            case 2:
                SetMission(Mathf.Clamp(Mission, 3, 7));
                break;
            case 3:
                SetMission(Mathf.Clamp(Mission, 8, 12));
                break;
            case 4:
                SetMission(Mathf.Clamp(Mission, 13, 17));
                break;
            case 5:
                SetMission(Mathf.Clamp(Mission, 18, 22));
                break;
        }
    }

    protected void SetDifficultyUnlockedUI(int index)
    {
        if (LevelManager.Instance != null)
        {
            // index + 1 equals selectedLevel; diff above 0 opens hard and above 1 opens veteran,
            // each only if the mission offers that difficulty.
            int diff = LevelManager.Instance.GetDifficultyUnlocked(index + 1);

            MissionDataObject mission = Singleton<Database>.Instance.GetMission(selectedLevel);

            bool completed = LevelManager.IsLevelCompleted(selectedLevel, 0);
            if (NormalCompleted != null)
            {
                NormalCompleted.SetActive(completed);
            }

            bool hasOption = mission.HasDifficulty(1);

            completed = LevelManager.IsLevelCompleted(selectedLevel, 1);
            if (HardCompleted != null)
            {
                HardCompleted.SetActive(completed && hasOption);
            }

            if (HardButton != null)
            {
                bool HardUnlocked = diff > 0 && hasOption;

                HardButton.Interactable = HardUnlocked;
                HardLocked.SetActive(!HardUnlocked);
            }

            bool hasVeteranOption = mission.HasDifficulty(2);

            completed = LevelManager.IsLevelCompleted(selectedLevel, 2);
            if (VeteranCompleted != null)
            {
                VeteranCompleted.SetActive(completed && hasVeteranOption);
            }

            if (VeteranButton != null)
            {
                bool VeteranUnlocked = diff > 1 && hasVeteranOption;

                VeteranButton.Interactable = VeteranUnlocked;
                VeteranLocked.SetActive(!VeteranUnlocked);
            }

            int currentSelect = Singleton<LoadInScenes>.Instance.Difficulty;

            // Steps the stored difficulty down when it is not available for this mission; the
            // checks cascade, so veteran can fall to hard and then to normal.
            if (currentSelect == 2)
            {
                if (!hasVeteranOption || diff < 2)
                {
                    currentSelect = 1;
                }
            }

            if (currentSelect == 1)
            {
                if (!hasOption || diff < 1)
                {
                    currentSelect = 0;
                }
            }

            // Only on a change is the difficulty written back and the mission event raised again,
            // so MissionDescriptions, which reads the difficulty when handling that event, shows
            // rewards for the new one.
            if (currentSelect != Singleton<LoadInScenes>.Instance.Difficulty)
            {
                Singleton<LoadInScenes>.Instance.Difficulty = currentSelect;
                DifficultyToggleGroup.SelectedIndex = currentSelect;

                EventManager.SetMission(selectedLevel);
            }
        }
    }

    protected void OnDifficultyChanged(int index)
    {
        // The mission event follows the difficulty event so the description is rebuilt for the new
        // difficulty.
        EventManager.SetDifficulty(index);
        EventManager.SetMission(selectedLevel);
    }

    public void StartMission()
    {
        // selectedLevel is 1-based, so it may equal UnlockedLevels but not exceed it.
        if (selectedLevel > LevelManager.Instance.UnlockedLevels)
            return;

        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        Singleton<LoadInScenes>.Instance.LoadGameplay();
    }

    private int selectedLevel;

    protected void SetMission(int index)
    {
        selectedLevel = index + 1;
        EventManager.SetMission(index + 1);

        if (lastButton != null)
        {
            lastButton.Selected = true;
        }

        // The chosen button is the one with Selected false; the previous choice gets true again,
        // like every unlocked button in SetButtonsActive.
        buttons[index].Selected = false;

        lastButton = buttons[index];

        SetDifficultyUnlockedUI(index);
    }

    private void SetButtonsActive()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            // Buttons are 0-based: with currentLevel 3, buttons 0 to 2 are enabled and the rest
            // disabled.
            if (i < currentLevel)
            {
                buttons[i].Interactable = true;
                buttons[i].Selected = true;
            }
            else
            {
                buttons[i].Interactable = false;
            }
        }
    }
}
