/*
 * Registers this object's transform with EventManager as the player at start.
 */
using UnityEngine;

public class TestPlayer : MonoBehaviour {


	void Start () {
		EventManager.RegisterPlayer(this.transform);
	}
	

}
