using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Utility;
using DaldeRio.Networking;

public class GameTimeDisplay : MonoBehaviour {
    private Text text;
    
	void Awake ()
    {
        text = GetComponent<Text>();
        NetworkEvents.OnTimeLeftUpdated += NetworkEvents_OnTimeLeftUpdated;
    }

    void OnDestroy()
    {
        NetworkEvents.OnTimeLeftUpdated -= NetworkEvents_OnTimeLeftUpdated;
    }

    // timer is sent initially from server to client, 
    // in the meantime client keeps count on its own.
    private void NetworkEvents_OnTimeLeftUpdated(int time)
    {
        text.text = UtilityFunctions.FormatToTime(time, TimeFormat.MMSS);
    }
}
