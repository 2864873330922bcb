/*
 * Writes into targetVariable the first object carrying the given tag that is not this agent's
 * parent, or null when there is none. The task always returns Success.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.UnityGameObject;
using Object = UnityEngine.Object;

namespace BehaviorDesigner.Runtime.Tasks.UnityGameObject {
	[TaskCategory("Basic/GameObject")]
	[TaskDescription("Sets the SharedGameObject variable to the found object. Returns Success.")]
	public class SetTarget : Action {

		[Tooltip("The tag of the GameObject to find")]
		public SharedString tag;

		[Tooltip("The SharedGameObject to set")]
		[RequiredField]
		public SharedGameObject targetVariable;

		public override TaskStatus OnUpdate() {
			var objects = GameObject.FindGameObjectsWithTag(tag.Value);
			GameObject returnedObejct = null;
			foreach (GameObject obj in objects) {
				// Comparing instance IDs means the agent's parent object is never chosen. "First"
				// follows the array order from FindGameObjectsWithTag, not distance.
				if (obj.GetInstanceID() != transform.parent.gameObject.GetInstanceID()) {
					returnedObejct = obj;
					break;
				}
			}
			targetVariable.Value = returnedObejct;
			return TaskStatus.Success;
		}

		public override void OnReset() {
			tag = null;
			targetVariable = null;
		}
	}
}
