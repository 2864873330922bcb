/*
 * Each frame turns this object toward the main camera, world up kept upright.
 */
using UnityEngine;

public class LookRotation : MonoBehaviour {

    void Update ()
    {
	    if(Camera.main != null)
            transform.LookAt(Camera.main.transform.position, -Vector3.down);
        }
}
