using WelbeVel.UI;
using UnityEngine;
using System.Collections;
/// <summary>
/// Displays a language popup on start when playing the game for the first time, asking players what language they want to play in.
/// </summary>

public class ShowLanguagePopup : MonoBehaviour
{

    [MenuName]
    public string MenuName;

    void Start()
    {
        // The "AskedLanguage" flag makes the popup appear once per install, on first launch.
        if (PlayerPrefs.GetInt("AskedLanguage", 0) == 0)
        {
            StartCoroutine("LateStart");
        }
    }

    IEnumerator LateStart()
    {
        // Waits one second before opening the menu; the flag is set only after it opens, so
        // quitting earlier asks again.
        WaitForSeconds wfs = new WaitForSeconds(1f);
        yield return wfs;
        MenuManager.Instance.OpenMenu(MenuName, false, true);
        PlayerPrefs.SetInt("AskedLanguage", 1);
    }
}
