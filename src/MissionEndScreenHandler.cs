/*
 * Activates the battle win or fail screen when EventManager raises the matching event.
 * Subscriptions last only while this component is enabled.
 */
using UnityEngine;

public class MissionEndScreenHandler : MonoBehaviour
{
    /// <summary>
    /// Both Failed and Win Screens in Battle Scene.
    /// </summary>
    public GameObject WinScreen, FailScreen;

    private void OnEnable()
    {
        EventManager.OnShowWinScreen += EventManager_OnShowWinScreen;
        EventManager.OnShowFailScreen += EventManager_OnShowFailScreen;
    }

    void OnDisable()
    {
        EventManager.OnShowWinScreen -= EventManager_OnShowWinScreen;
        EventManager.OnShowFailScreen -= EventManager_OnShowFailScreen;
    }

    void EventManager_OnShowWinScreen()
    {
        Debug.Log("Show Win Screen!");
        // Screens are only switched on here; nothing in this class hides them.
        WinScreen.SetActive(true);
    }

    void EventManager_OnShowFailScreen()
    {
        FailScreen.SetActive(true);
    }
}
