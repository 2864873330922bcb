/*
 * Behaviour tree action that ends any banking turn by switching the AirCraftController to straight
 * flight, succeeding at once.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class ReleaseTurn: Action {
	
	
	private AirCraftController craft;

	public override void OnAwake () {
		craft = gameObject.GetComponent<AirCraftController> ();
	}
	
	public override TaskStatus OnUpdate () {
		craft.HeadForward ();
			
			return TaskStatus.Success;
		}

		
}
