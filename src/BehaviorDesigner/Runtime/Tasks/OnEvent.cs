using UnityEngine;
using System.Collections;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Returns success as soon as the event specified by eventName has been received.")]
    [TaskIcon("{SkinColor}HasReceivedEventIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=123")]
    public class OnEvent : Conditional
    {
        [Tooltip("Optionally store the first sent argument")]
        [SharedRequired]
        public SharedTransform storedValue1;

        [Tooltip("Optionally store the second sent argument")]
        [SharedRequired]
        public SharedFloat storedValue2;
        
        [Tooltip("Optionally store the third sent argument")]
        [SharedRequired]
        public SharedVariable storedValue3;

        //tasks can't be stopped, this is to truly stop the task when needed
        private bool forcedStop;
        /// <summary>
        /// Implicit conversion creates a private SharedBool that other tasks in the tree never see.
        /// </summary>
        SharedBool eventReceived = false;


        [Tooltip("time until the task stops after getting the event")]
        public SharedFloat EventReset = 7.5f;
        

        // Register for events.
        public override void OnAwake()
        {
            base.OnAwake();
            // OnEnable is called here directly. Each call adds another subscription to the
            // EventManager events, and only OnDisable removes one.
            OnEnable();
        }

        public override void OnStart()
        {
            base.OnStart();
          
        }

        // Register for events.
        public void OnEnable()
        {
            EventManager.OnShipInFiringRange += EventManager_OnShipInFiringRange;
            EventManager.OnNoShipInFiringRange += EventManager_OnNoShipInFiringRange;

        }

        // Unregister for events when the tree completes or is destroyed.
        public override void OnBehaviorComplete()
        {
            base.OnBehaviorComplete();
            OnDisable();
        }

        // Register again when the tree restarts.
        public override void OnBehaviorRestart()
        {
            OnDisable();
            OnEnable();
        }

        // Unregister for events.
        public void OnDisable()
        {
            EventManager.OnShipInFiringRange -= EventManager_OnShipInFiringRange;
            EventManager.OnNoShipInFiringRange -= EventManager_OnNoShipInFiringRange;
        }

        // Return success if the event has been received.
        public override TaskStatus OnUpdate()
        {
           // forcedStop wins over a received event. After a no-ship event the task fails until a
           // new event or a countdown reset clears the stop.
           if(!forcedStop)
            {
                return eventReceived.Value ? TaskStatus.Success : TaskStatus.Failure;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }

        /// <summary>
        /// Received the event.
        /// </summary>
        private void EventManager_OnShipInFiringRange(Transform ship, float distance)
        {
            if (ship == null || ship.root == null)
            {
                return;
            }
            // Only events about this ship's own root are stored. Events about other ships are
            // ignored.
            if (ship == transform.root)
            {
                storedValue1.Value = ship;
                storedValue2.Value = distance;
                // Each matching event starts its own countdown. The first one to finish clears the
                // flag, even if later events arrived after it.
                OnEventRecieved();
                return;
            }
        }

        private void EventManager_OnNoShipInFiringRange()
        {
            // forcedStop is cleared by a new received event or by OnEventReset after a countdown.
            forcedStop = true;
        }


        private IEnumerator EventCountDown()
        {
            yield return new WaitForSeconds(EventReset.Value);
            OnEventReset();
        }


        private void OnEventRecieved()
        {
            eventReceived.Value = true;
            forcedStop = false;
            StartCoroutine(EventCountDown());
        }

        private void OnEventReset()
        {
            eventReceived.Value = false;
            forcedStop = false;
            storedValue1.Value = null;
            storedValue2.Value = 0;
            // After a reset, storedValue3 is null rather than holding an emptied value.
            storedValue3 = null;
        }
    }
}
