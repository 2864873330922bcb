/*
 * Turns this object every frame, in the editor as well, to share the main camera's orientation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFacingBillboard : MonoBehaviour
{
	private void Update() {
	    transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
	        Camera.main.transform.rotation * Vector3.up);
	}
}
