/*
 * Reparents this trigger under the Player, placed five units behind it locally with no local
 * rotation.
 */
using UnityEngine;

public class PerpendicularCheckTrigger : WelbeVel.Tutorial.TutorialTrigger
{
	public void Initialize ()
	{
		Transform targetTransform = FindObjectOfType<Player> ().transform;

		transform.SetParent (targetTransform);
		transform.localPosition = new Vector3 (0, 0, -5);
		transform.localEulerAngles = Vector3.zero;
	}
}
