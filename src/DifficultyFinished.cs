/*
 * Shows the game completion screen when the difficulty-completed event fires and offers buttons to
 * return to the menu, open the mission list, or replay at the next difficulty.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using WelbeVel;

public class DifficultyFinished : MonoBehaviour {

    public GameObject GameCompletedScreen;
    public GameObject HigherDifficultyAvailable;
    public GameObject CompletedHighestDifficulty;

    private SharedInt difficulty;

	public void Start () {

    
	}

    public void OnEnable()
    {
        EventManager.OnDifficultyCompleted += EventManager_OnDifficultyCompleted;
       
    }

    public void OnDisable()
    {
        EventManager.OnDifficultyCompleted -= EventManager_OnDifficultyCompleted;
    }



    public void LoadMainMenu()
	{
	    EventManager.LoadMenu();
	}

    public void LoadNewDifficulty()
    {
        // The difficulty is raised by one but capped at 2, so from 2 it stays at 2; the mission is
        // then set to 3 before the next-mission load.
        EventManager.SetDifficulty(Mathf.Min(Singleton<LoadInScenes>.Instance.Difficulty + 1, 2));
        EventManager.SetMission(3);
        EventManager.LoadNextMission();
    }

    public void LoadMissions()
    {
        Singleton<LoadInScenes>.Instance.ShowMissionScreen = true;
        EventManager.LoadMenu();
    }

    public UnityEngine.UI.Text victoryText;

    void EventManager_OnDifficultyCompleted()
    {
        GameCompletedScreen.SetActive(true);

        // 2 is the top difficulty, so only below it is the higher-difficulty option shown.
        if (Singleton<LoadInScenes>.Instance.Difficulty >= 2)
        {
            CompletedHighestDifficulty.SetActive(true);
        }
        else
        {
            HigherDifficultyAvailable.SetActive(true);
        }
    }
}
