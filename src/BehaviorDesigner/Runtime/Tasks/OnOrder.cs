/*
 * A condition that never finishes and turns incoming order events into four shared flags, keeping
 * at most one of them set per order. It subscribes to the EventManager order events on awake,
 * drops and re-adds the subscriptions on restart, and drops them when the tree completes. Each
 * order handler passes a number that selects which flag goes true while the other three go false:
 * attack sets the first, follow the second, stay the third and take-command the fourth. On awake
 * the SetEventActiveOnStart list can preset flags, and unlike an order it may set several at once
 * and clears none.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Returns success as soon as the event specified by eventName has been received.")]
    [TaskIcon("{SkinColor}HasReceivedEventIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=123")]
    public class OnOrder : Conditional
    {
        [Header("ALL EVENTS NEED TO BE HARDCODED IN !")]
        [Header("This script will always run, it can't complete or fail")]
        public SharedBool Event1IsActive;
        public SharedBool Event2IsActive;
        public SharedBool Event3IsActive;
        public SharedBool Event4IsActive;

        /// <summary>
        /// Indexes 0 to 3 map to the four flags in order; entries past index 3 match no case and
        /// are ignored.
        /// </summary>
        public List<bool> SetEventActiveOnStart = new List<bool>();

        //tasks can't be stopped, this is to truly stop the task when needed
        private bool forcedStop;
        SharedBool eventReceived = false;
        
        // Register for events.
        public override void OnAwake()
        {
            base.OnAwake();
            OnEnable();
            EventActiveOnStart();
        }


        // Register for events.
        public void OnEnable()
        {
            EventManager.OnOrderAttack += OnOrderAttack;
            EventManager.OnOrderFollow += OnOrderFollow;
            EventManager.OnOrderStay += OnOrderStay;
            EventManager.OnOrderTakeCommand += OnOrderTakeCommand;
        }

        // Unregister when the tree ends or is destroyed.
        public override void OnBehaviorComplete()
        {
            OnDisable();
        }

        // Register again when the tree restarts.
        public override void OnBehaviorRestart()
        {
            // Removing before adding keeps each handler subscribed once, and removing a handler
            // that is not subscribed has no effect.
            OnDisable();
            OnEnable();
        }

        // Unregister for events.
        public void OnDisable()
        {
            EventManager.OnOrderAttack -= OnOrderAttack;
            EventManager.OnOrderFollow -= OnOrderFollow;
            EventManager.OnOrderStay -= OnOrderStay;
            EventManager.OnOrderTakeCommand -= OnOrderTakeCommand;
        }


        /// <summary>
        /// Runs once, from OnAwake, after the handlers are subscribed.
        /// </summary>
        private void EventActiveOnStart()
        {
            for (int i = 0; i < SetEventActiveOnStart.Count; i++)
            {
                // A false entry leaves its flag as it is, so this step never clears a flag.
                if(SetEventActiveOnStart[i])
                switch (i)
               
               {
                    case 0:
                        Event1IsActive.Value = true;
                        break;
                    case 1:
                        Event2IsActive.Value = true;
                        break;
                    case 2:
                        Event3IsActive.Value = true;
                        break;
                    case 3:
                        Event4IsActive.Value = true;
                        break;
                }
            }
        }

        // Always keeps running.
        public override TaskStatus OnUpdate()
        {
           // Other tasks read the flags; this task's own status is always Running.
           return TaskStatus.Running;
        }



        /// <summary>
        /// Received the event.
        /// </summary>
        private void OnOrderTakeCommand()
        {
            // Handler numbers are one-based, unlike the zero-based start list.
            SetSelectedBoolActive(4);
        }

        private void OnOrderStay()
        {
            SetSelectedBoolActive(3);
        }
        private void OnOrderFollow()
        {
            SetSelectedBoolActive(2);
        }
        private void OnOrderAttack()
        {
            SetSelectedBoolActive(1);
        }

        /// <summary>
        /// sets the bool that the event will send out to true
        /// </summary>
        /// <param name="eventNum"> the number of the event that needs to be activated</param>
        private void SetSelectedBoolActive(int eventNum)
        {
            // Numbers outside 1 to 4 match no case and leave all four flags unchanged.
            switch (eventNum)
            {
                case 1:
                    Event1IsActive.Value = true;
                    Event2IsActive.Value = false;
                    Event3IsActive.Value = false;
                    Event4IsActive.Value = false;
                    break;
                case 2:
                    Event1IsActive.Value = false;
                    Event2IsActive.Value = true;
                    Event3IsActive.Value = false;
                    Event4IsActive.Value = false;
                    break;
                case 3:
                    Event1IsActive.Value = false;
                    Event2IsActive.Value = false;
                    Event3IsActive.Value = true;
                    Event4IsActive.Value = false;
                    break;
                case 4:
                    Event1IsActive.Value = false;
                    Event2IsActive.Value = false;
                    Event3IsActive.Value = false;
                    Event4IsActive.Value = true;
                    break;
            }
        }
    }
}
