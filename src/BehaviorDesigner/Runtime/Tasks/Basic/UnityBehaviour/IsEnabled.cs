/*
 * A behavior tree condition that succeeds when the shared object holds a UnityEngine.Behaviour
 * whose enabled flag is set, while a missing variable or any other kind of object logs a warning
 * and fails.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Basic.UnityBehaviour
{
    [TaskCategory("Basic/Behaviour")]
    [TaskDescription("Returns Success if the object is enabled, otherwise Failure.")]
    public class IsEnabled : Conditional
    {
        [Tooltip("The Object to use")]
        public SharedObject specifiedObject;
        
        public override TaskStatus OnUpdate()
        {
            if (specifiedObject == null || !(specifiedObject.Value is Behaviour))
            {
                Debug.LogWarning("SpecifiedObject is null or not a subclass of UnityEngine.Behaviour");
                return TaskStatus.Failure;
            }

            return (specifiedObject.Value as Behaviour).enabled ? TaskStatus.Success : TaskStatus.Failure;
        }

        public override void OnReset ()
        {
            if (specifiedObject != null) {
                // Clearing the held object makes the task fail after a reset until a new object is
                // assigned.
                specifiedObject.Value = null;
            }
        }
    }
}
