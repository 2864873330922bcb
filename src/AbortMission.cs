/*
 * Button handler that raises the mission-abort event, then loads the menu.
 */
using UnityEngine;

public class AbortMission : MonoBehaviour
{
	public void OnAbortButton()
	{
        MissionEvents.AbortMission();
		EventManager.LoadMenu();
	}

}
