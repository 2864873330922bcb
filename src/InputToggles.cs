/*
 * Each physics step, switches off any toggle that is still on while no finger touches the screen,
 * skipping null entries.
 */
using UnityEngine.UI;
using UnityEngine;

public class InputToggles : MonoBehaviour
{

	public Toggle[] Toggles;
	
	void FixedUpdate ()
	{
		foreach(Toggle tog in Toggles)
		{
			if (tog == null)
				continue;

			if (tog.isOn == true && Input.touchCount == 0)
				tog.isOn = false;
		}
	}
}
