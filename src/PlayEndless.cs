/*
 * On a click of the required button, logs an endless-mode analytics event and loads the endless
 * scene.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Analytics;

[RequireComponent(typeof(WelbeVel.UI.UIButton))]
public class PlayEndless : MonoBehaviour 
{
	protected WelbeVel.UI.UIButton UIButton;

	protected virtual void Awake ()
	{
		UIButton = GetComponent<WelbeVel.UI.UIButton>();
		UIButton.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick()
	{
		AnalyticsManager.CreateEvent("GameModes", "Endless");
		LoadInScenes.Instance.LoadEndless();
	}
}
