/*
 * Behaviour tree action that calls Use on the agent's IFireLoad with Target, succeeding if OnAwake
 * found one and failing otherwise.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Weaponry")]
public class AirCraftFire : Action {


	private IFireLoad fl;
	public SharedTransform Target;

	public override void OnAwake () {
		fl = gameObject.GetComponent<IFireLoad> ();
	}

	public override TaskStatus OnUpdate () {

		if(fl!=null){
			fl.Use(Target.Value);
			return TaskStatus.Success;
			}
			return TaskStatus.Failure; // no fire load found
		}
		

}
