/*
 * Behaviour tree condition that succeeds when Target is closer than Distance, comparing squared
 * lengths and optionally ignoring height. It fails when no target is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


[TaskCategory("WarShip/Basic")]
public class WithinRange : Conditional
{
	public SharedTransform Target;
	public float Distance;
	public bool DiscardY;
	
	
	
	
	public override TaskStatus OnUpdate()
	{
		if (Target.Value!=null) {
			Vector3 heading = Target.Value.position - transform.position;
			heading.y=DiscardY?0:heading.y;
				return heading.sqrMagnitude < Distance*Distance? TaskStatus.Success:TaskStatus.Failure;
			}
		return TaskStatus.Failure;
	}
}
