/*
 * Drives the result-screen and pause-screen buttons. Awake settles the final action and label from
 * the configured Type, VariableState and whether an endless run exists. The click listener it
 * registers then dispatches that action to EventManager, MenuManager, EndlessManager or
 * LoadInScenes. Type is the state the two share, so any change Awake makes to it decides what a
 * click does.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel;

/// <summary>
/// This class is in charge of the gameplay buttons for missions and endless mode
/// </summary>
[RequireComponent(typeof(UIButton))]
public class GamePlayButtonUI : MonoBehaviour
{
   public enum ButtonType
    {
        NextMission,
        RestartMission,
        UpradeMenu,
        LoadMenu,
        CompletedDifficulty,
        NextWave,
        QuitEndless,
        ReplayEndless,
        EndEndless,
        LoadMissionMap
    }

    /// <summary>
    /// Set in the inspector, but Awake may replace it with CompletedDifficulty or EndEndless.
    /// </summary>
    public ButtonType Type = ButtonType.NextMission;

    protected UIButton UIButton;

    /// <summary>
    /// When true, Awake rewrites the child Text of restart and load buttons to match mission or
    /// endless play. When false, the label is left as authored.
    /// </summary>
    public bool VariableState = false;
    #region MonoBehaviour Functions
    protected virtual void Awake()
    {
        this.UIButton = this.GetComponent<UIButton>();
        this.UIButton.onClick.AddListener(OnClick);
        // Runs once, before any click, so the relabelling and Type switch below reflect the state
        // at load time only.
        switch (Type)
        {
            case ButtonType.NextMission:
                int val = LoadInScenes.Instance.CurrentMission;
                // When the current mission number equals 23, the button completes the difficulty
                // instead of loading a next mission.
                if (val == 23)
                {
                    Type = ButtonType.CompletedDifficulty;
                }
                break;
            case ButtonType.RestartMission:
                Text restartText = this.GetComponentInChildren<Text>();
                if (VariableState)
                {
                    // A live EndlessManager means an endless run is in progress. Restarting then
                    // becomes ending the run and goes to the EndEndless branch of OnClick.
                    if (EndlessManager.Instance != null)
                    {                       
                        restartText.text = ScriptLocalization.Get("Pause Screen/End Run Button");
                        Type = ButtonType.EndEndless;
                    }

                    else
                    {
                        restartText.text = ScriptLocalization.Get("Pause Screen/Restart Mission Button");
                    }
                }                
                break;
            case ButtonType.UpradeMenu:               
                break;
            case ButtonType.LoadMenu:
                Text loadText = this.GetComponentInChildren<Text>();                
                if (VariableState)
                {
                    if (EndlessManager.Instance != null)
                    {
                        loadText.text = ScriptLocalization.Get("Pause Screen/Abort Endless Button");
                    }

                    else
                    {
                        loadText.text = ScriptLocalization.Get("Pause Screen/Abort Mission Button");
                    }
                }
                break;
            case ButtonType.CompletedDifficulty:
               
                break;
            case ButtonType.NextWave:
                
                break;
            case ButtonType.QuitEndless:
                
                break;
            case ButtonType.ReplayEndless:
                
                break;
            default:
                
                break;
        }
    }
    #endregion

    #region Class Functions
    /// <summary>
    /// Dispatches on the possibly rewritten Type. EndEndless is reached either from the inspector
    /// or from the RestartMission rewrite in Awake.
    /// </summary>
    protected virtual void OnClick()
    {
        switch (Type)
        {
            case ButtonType.NextMission:
                EventManager.LoadNextMission();
                break;
            case ButtonType.RestartMission:
                EventManager.RestartMission();
                break;
            case ButtonType.UpradeMenu:
                // Opens the Upgrades menu in the GUI scene before loading the menu.
                MenuManager.OpenMenuInScene("Upgrades", "GUI");
                EventManager.LoadMenu();
                break;
            case ButtonType.LoadMenu:
                EventManager.LoadMenu();
                break;
            case ButtonType.CompletedDifficulty:
                EventManager.DifficultyCompleted();
                break;
            case ButtonType.NextWave:
                MenuManager.Instance.CloseMenu("WaveComplete");
                EndlessManager.Instance.LoadNextWave();
                break;
            case ButtonType.QuitEndless:
                MenuManager.Instance.OpenMenu("EndofEndless",true,true);
                break;
            case ButtonType.ReplayEndless:
                EventManager.RestartEndless();
                break;
            case ButtonType.EndEndless:
                // Time scale is restored to 1 first. Then the current menu is closed and the
                // current wave is reported as failed, which ends the run.
                EventManager.ChangeTimeScale(1.0f,true);
                MenuManager.Instance.CloseCurrentMenu();
                EventManager.WaveFailed(EndlessManager.Instance.CurrentWave);
                break;
            case ButtonType.LoadMissionMap:
                LoadInScenes.Instance.LoadMissionMap();
                break;
            default:
                break;
        }
    }
    #endregion
}
