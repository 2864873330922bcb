/*
 * Pages through Screens one at a time, wrapping at both ends. Each time the menu is enabled it
 * shows the first screen and stores the screen count, which StartMenu compares to hide its badge.
 */
using UnityEngine;

public class WhatsNewMenu : MonoBehaviour
{
    public GameObject[] Screens;
    private int index;

    private void OnEnable()
    {
        index = 0;
        for (int i = 0, length = Screens.Length; i < length; i++)
        {
            Screens[i].SetActive(false);
        }

        Screens[index].SetActive(true);
        SecurePlayerPrefs.SetInt("NewUpdatesAmount", Screens.Length);
    }

    public void Next()
    {
        Screens[index].SetActive(false);

        index++;
        // With 3 screens, Next from index 2 wraps to 0.
        if(index == Screens.Length)
        {
            index = 0;
        }

        Screens[index].SetActive(true);
    }

    public void Previous()
    {
        Screens[index].SetActive(false);

        index--;
        if (index < 0)
        {
            index = Screens.Length - 1;
        }

        Screens[index].SetActive(true);
    }
}
