/*
 * Behaviour tree action that banks the aircraft toward Target whenever the target is more than 10
 * degrees off its nose. Otherwise the aircraft flies straight, and the action stays Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class TurnToTarget: Action {
	public SharedTransform Target;
	
	private AirCraftController craft;

	public override void OnAwake () {
		craft = gameObject.GetComponent<AirCraftController> ();
	}
	
	public override TaskStatus OnUpdate () {

		if(Target.Value==null){
			
			return TaskStatus.Failure;
		}

		float angle = Vector3.Angle(gameObject.transform.forward,Target.Value.position-transform.position);
			Vector3 side =Vector3.Cross(gameObject.transform.forward, Target.Value.position-transform.position);

				if(angle >10){
						// In Unity's left-handed axes, a negative cross-product y means the target
						// lies to the left.
						if(side.y <0){
							
								craft.TurnLeft ();
						}else{
					
								craft.TurnRight ();
						}
				}else{
					
				craft.HeadForward ();
			}


		return TaskStatus.Running;
	
	}

		
}
