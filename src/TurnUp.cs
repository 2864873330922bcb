/*
 * Behaviour tree action that starts the aircraft's pitch-up through HeadUp and succeeds
 * immediately.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class TurnUp : Action {
	private AirCraftController craft;

	public override void OnAwake () {
		craft = gameObject.GetComponent<AirCraftController> ();
	}
	
	public override TaskStatus OnUpdate () {
		craft.HeadUp ();
		return TaskStatus.Success;
		}
		
}
