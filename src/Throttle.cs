/*
 * Behaviour tree action that keeps adjusting the aircraft's throttle, and fails only when Target
 * is missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class Throttle: Action {
	public SharedTransform Target;
	 public float DistanceToDeAccelerate;
	public SharedBool ForceThrottle;
	
	private AirCraftController craft;

	public override void OnAwake () {
		craft = gameObject.GetComponent<AirCraftController> ();
	}
	
	public override TaskStatus OnUpdate () {
		if(Target.Value==null){
			
			return TaskStatus.Failure;
		}
		Vector3 heading =Target.Value.position-transform.position;
		// The comparison uses squared lengths, so a DistanceToDeAccelerate of 30 slows the craft
		// inside 30 units unless ForceThrottle is set.
		if(!ForceThrottle.Value && heading.sqrMagnitude<(DistanceToDeAccelerate*DistanceToDeAccelerate)){
			
		craft.DeAccelerate ();
			
		}else{
			
			craft.Accelerate ();
		}
		return TaskStatus.Running;
	}

		
}
