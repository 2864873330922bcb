/*
 * Decides on wake whether to show the rate prompt and a rate button, using PlayerPrefs flags; once
 * NoRate is 1, neither is shown again.
 */
using UnityEngine;
using WelbeVel.Analytics;

public class RateScreen : MonoBehaviour 
{
	public GameObject Screen;
	public GameObject RateButton;

	void Awake()
	{
		RateButton.SetActive(false);
		if (PlayerPrefs.GetInt("NoRate", 0) == 0)
		{
			if (PlayerPrefs.GetInt("ShowRateButton", 0) == 1)
			{
				ShowRateButton();
			}

			// MissionFinishUI adds 1 to AskToRate per ordinary win, so the prompt appears from the
			// third such win on.
			if (PlayerPrefs.GetInt("AskToRate",0) >= 3)
			{
				Screen.gameObject.SetActive(true);
			}
		}
	}
	
	private void ShowRateButton()
	{
		RateButton.SetActive(true);
	}
	
	public void Rate()
	{
		Application.OpenURL("market://details?id=" + vg_interstitial.GBundleId);
		
		// Set after opening the store page for this app's bundle id, so the prompt is never shown
		// again.
		PlayerPrefs.SetInt("NoRate", 1);

		AnalyticsManager.CreateEvent("Social", "Pressed Rate");
		
		Close();
	} 
	
	public void NotNow()
	{
		// Resetting the counter means three more wins before the next prompt, while ShowRateButton
		// keeps the smaller button visible on later loads.
		PlayerPrefs.SetInt("AskToRate", 0);
		PlayerPrefs.SetInt("ShowRateButton", 1);
		
		ShowRateButton();
		
		Close();
	}
	
	void Close()
	{
		Screen.gameObject.SetActive(false);
	}
}
