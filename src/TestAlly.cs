/*
 * Setting killMe reports this ally killed once, clears the flag and deactivates the object.
 */
using UnityEngine;

public class TestAlly : MonoBehaviour {

	public bool killMe;
	
	private void Update () {
	
		if (killMe)
		{
			EventManager.AllyKilled(this.transform);
            killMe = false;
            gameObject.SetActive(false);
        }
	}
}
