/*
 * Conditional that succeeds while the agent is pursuing whoever last damaged it. It lazily finds
 * the Health component on its root object, then reads that component's lastAttacker, and treats
 * any drop in CurrentHealth as a hit. A hit opens a search window of searchTime seconds; during
 * the window the attacker is written to returnedObject and Success is returned. When the window
 * lapses the task fails and, if ResetReturnedObject is set, forgets the attacker. Every Failure
 * path re-arms canSetTime, so the next hit can open a fresh window.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Movement")]
	[HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Movement/documentation.php?id=11")]
	[TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}CanSeeObjectIcon.png")]
    public class GotAttacked : Conditional
    {
		public SharedGameObject returnedObject;		
		public SharedFloat searchTime = 10;
		public bool ResetReturnedObject = true;

        private float attackTime = -1;

        private bool gotHealth = false;
        public Health health;
		public Transform attacker;
		private float lastHealth = 0;
		private float currentHealth = 0;
		private NavMeshAgent navAgent;
		private bool canSetTime = true;
		public bool goTowardsAttacker;


        // Use this for initialization
        public override void OnAwake()
        {
            navAgent = GetComponent<NavMeshAgent>();
        }
        // Update is called once per frame
        public override TaskStatus OnUpdate()
		{
			if(!gotHealth)
			{
				// GetHealth is retried every update until a Health is found. On the frame it is
				// found the attacker is not read yet; GetAttacker runs from the next update.
				GetHealth();
			}
			else if(gotHealth && attacker == null)
			{
				// GetAttacker runs only while attacker is null, so a newer lastAttacker is picked
				// up only after the current attacker has been cleared.
				GetAttacker();
			}

			if(health != null)
			{
				currentHealth = health.CurrentHealth;
				// lastHealth only ever moves down. With lastHealth 50, healing to 80 and then
				// dropping to 60 does not count as a hit.
				if(lastHealth > currentHealth)
				{
					lastHealth = currentHealth;
					// Cleared again when the search window runs out.
					goTowardsAttacker = true;
				}
			}
			if(goTowardsAttacker && attacker != null)
			{
				// A hit starts the window; hits inside it do not extend it, a hit after it starts a new one.
				SetTime();
				if(attackTime < Time.time)
				{
					if(ResetReturnedObject == true)
					{
						attacker =  null;
					}	
					attackTime = -1;
					goTowardsAttacker = false;
					canSetTime = true;
					return TaskStatus.Failure; 
				}
			}
			if(ResetReturnedObject == false)
			{
				if(goTowardsAttacker && attacker != null)
				{
					returnedObject.Value = attacker.gameObject;
					return TaskStatus.Success;
				}
				else
				{
                    canSetTime = true;
					return TaskStatus.Failure;
				}
			}
			else
			{
				if(goTowardsAttacker && attacker != null && attackTime >= Time.time)
				{
					returnedObject.Value = attacker.gameObject;
					return TaskStatus.Success;
				}
				else
				{
                    canSetTime = true;
					return TaskStatus.Failure;
				}
			}
        }

		void GetHealth()
		{
			health = transform.root.GetComponent<Health>();

			if(health != null)
			{
				gotHealth = true;
				lastHealth = health.CurrentHealth;
			}
		}

		void GetAttacker()
		{
			if(health.lastAttacker != null)
			{
				attacker = health.lastAttacker;
			}
		}

		void SetTime()
		{
			if(canSetTime)
			{
				// Example: searchTime 10 and a hit at Time.time 3 give attackTime 13; the first
				// update after 13 returns Failure.
				attackTime = searchTime.Value + Time.time;
				canSetTime = false;
			}
		}
    }
}
