/*
 * Test behaviour for the cloud store: Awake hooks logging to its load and save events, Login
 * authenticates the social user that Load needs, and each save button writes one string under the
 * key Test, then saves.
 */
using UnityEngine;

using UnityEngine.UI;
using WelbeVel.Cloud;

public class CloudTestScript : MonoBehaviour 
{
	public Text TextUI;

    public void Awake()
    {
        CloudDatabase.OnDataLoaded += ShowLoadedData;
        // The store clears DataSaved after each finished save, so this handler runs only once.
        CloudDatabase.DataSaved += OnDataSaved;
    }

	public void ShowLoadedData()
    {
		Debug.Log(CloudDatabase.GetString("Test", "No data"));
    }
    private void OnDataSaved(bool state)
    {
        Debug.Log("Save succesful: " + state);
    }

    public void Load()
    {
		CloudDatabase.Load(false);
    }

    public void Login()
    {
        Social.localUser.Authenticate((b) =>
        {
            Debug.Log("Authenticate susceeded: " + b);
        });
    }

    #region Save data
    /// <summary>
    /// Save your data Into the cloud..
    /// </summary>
    public void SaveButton1()
    {
        CloudDatabase.SetString("Test", "Hallo 1");
        CloudDatabase.Save();
    }

	public void SaveButton2()
	{
		CloudDatabase.SetString("Test", "Hallo 2");
		CloudDatabase.Save();
	}

    public void SaveButton3()
    {
        CloudDatabase.SetString("Test", "Hallo 3");
        CloudDatabase.Save();
    }

    #endregion
}
