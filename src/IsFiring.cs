/*
 * Behaviour tree condition that succeeds while the agent's IFireLoad reports firing and fails
 * otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Weaponry")]
public class IsFiring : Conditional {


	private IFireLoad fl;

	public override void OnAwake () {
		fl = gameObject.GetComponent<IFireLoad> ();
	}

	public override TaskStatus OnUpdate () {
		return fl.IsFiring?TaskStatus.Success:TaskStatus.Failure;
	}
}
