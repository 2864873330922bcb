/*
 * Wires the attached UIButton's click to the shared network handler's Quit, leaving the
 * multiplayer game.
 */
using UnityEngine;
using WelbeVel.UI;
using DaldeRio.Networking;

public class QuitMultiplayerGame : MonoBehaviour 
{
    private UIButton button;
	
	void Awake ()
    {
        button = GetComponent<UIButton>();
        button.onClick.AddListener(OnClick);
	}

    void OnClick()
    {
        NetworkGameHandler.Instance.Quit();
    }
}
