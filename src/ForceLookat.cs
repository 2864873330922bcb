/*
 * Nudges the view toward the player. Lookat turns the angle between the player's backward
 * direction and the camera-to-player line into a signed strength, and Update sends that strength
 * as X acceleration, decaying it each frame.
 */
using UnityEngine;

public class ForceLookat : MonoBehaviour {
	
	public Transform LookatPosition;
	private bool doLookat;
	private Quaternion rotation;
	private float lerpValue;
	
	void Start()
	{
     
	}
	
	public void Lookat()
    {
        var campRot = GameObject.FindGameObjectWithTag("GameCamera").transform;
        var lookatRot = GameObject.FindGameObjectWithTag("Player").transform;
        float angle = Vector3.Angle(-lookatRot.forward, lookatRot.position - campRot.position);
        float side = campRot.localEulerAngles.y < 180? -1:1;
        lerpValue = (angle / 130.0f) * side;
        doLookat = true;
	}
	
	void Update()
	{
		if(doLookat == false)
		return;
		
		EventManager.UpdateXAcceleration(lerpValue);
		// Decays by 2% per frame. A start of 0.5 (a 65° angle) falls below 0.01 after about 194
		// frames, and then 0 is sent.
		lerpValue *= 0.98f;
		
		if(Mathf.Abs(lerpValue) < 0.01f)
		{
			doLookat = false;
			EventManager.UpdateXAcceleration(0);
		}
	}
}
