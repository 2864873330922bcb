/*
 * Configures an AI ship at startup from inspector choices. In play mode, Awake fetches the child
 * BehaviorTree and NavMeshAgent and spreads avoidance priorities. It then picks an external
 * behavior tree for the AItype and adds the enemy or ally components with their health. Settings
 * from the convoy, patrol and protector groups, plus optional speed overrides, are pushed into
 * those components and the tree's shared variables, and the GameObject's tag is set. Later, size
 * registrations combine this ship's size with the player ship's to set the tree's move and stop
 * distances. In edit mode only the object's name is kept in step with the ship and AI types.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Movement;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Runs in edit mode too, which is why Awake and Update check Application.isPlaying before doing
/// play-time work.
/// </summary>
[ExecuteInEditMode]
public class SetAI : MonoBehaviour
{
	public AItype AI;
	public ShipType ship;
	/// <summary>
	/// When set, this tree replaces whichever one AssignBehavoir chose for the AItype.
	/// </summary>
	public ExternalBehaviorTree TestingBehavoirTree;

	[System.Serializable]

	public class SetSpeedValues
	{
		public bool setSpeed;
		public float movementSpeed = 30.0f;
		public float rotationSpeed = 120.0f;
	}

	/// <summary>
	/// Only read when setAiVariables is true; with setSpeed on, the two values replace the defaults
	/// on the added component and are also written to the tree's Speed and RotationSpeed variables.
	/// </summary>
	public SetSpeedValues speedValues;

	[System.Serializable]

	public class SetConvoy
	{
		public GameObject wayPoint;
		/// <summary>
		/// When true, costumTag is sent as the tree's TargetTag with useTags set; otherwise
		/// costumAttackTarget becomes the Target variable.
		/// </summary>
		public bool useTagsForAttack;
		public string costumTag;
		public GameObject costumAttackTarget;
		
		/// <summary>
		/// When true the tree's Follow task is pointed at the global Player variable and wayPoint
		/// is not written; when false wayPoint goes to the tree's WayPoint variable.
		/// </summary>
		public bool followPlayer = true;
		[HideInInspector]
		public SharedGameObject target = new SharedGameObject();
	}

	public SetConvoy convoyVariables;

	[System.Serializable]

	public class SetPatrol
	{
		/// <summary>
		/// Copied in order into convertedWayPoints for the tree; an empty list makes the patrol
		/// random instead.
		/// </summary>
		public System.Collections.Generic.List<GameObject> wayPoints = new System.Collections.Generic.List<GameObject>();
		[HideInInspector]
		public SharedGameObjectList convertedWayPoints = new SharedGameObjectList();
	}

	public SetPatrol patrolVariables;

	[System.Serializable]

	public class SetProtector
	{
		public GameObject leader;
		/// <summary>
		/// Each entry contributes the object holding its child BehaviorTree; with no entries, this
		/// ship's own tree object is used alone.
		/// </summary>
		public System.Collections.Generic.List<GameObject> otherAgents = new System.Collections.Generic.List<GameObject>();
		[HideInInspector]
		public SharedGameObjectList convertedAgents = new SharedGameObjectList();
	}

	public SetProtector protectorVariables;

	/// <summary>
	/// Enum order matters: ally_convoy through enemy_Wanderer map to behaviortrees entries 0 to 4
	/// in AssignBehavoir.
	/// </summary>
	[System.Serializable]
	public enum AItype
	{
		ally_convoy,    
		enemy_ambush,   
		enemy_Patrol,   
		enemy_protector,
		enemy_Wanderer  
	}

	BehaviorTree bt;
	NavMeshAgent navAgent;

	public bool setAiVariables = true;
	/// <summary>
	/// Indexed by AItype position, so the list must hold an entry at the index the chosen type
	/// uses; Awake only checks that it is not empty.
	/// </summary>
	public System.Collections.Generic.List<ExternalBehaviorTree> behaviortrees = new System.Collections.Generic.List<ExternalBehaviorTree> ();

	/// <summary>
	/// Only one of these is set, depending on whether LoadScripts added enemy or ally components;
	/// newAlly holds an AllyShip.
	/// </summary>
	Enemy newEnemy;
	Enemy newAlly;


	
	private void OnEnable()
	{
		// Subscribed while enabled, edit mode included, so size registrations reach OnRegisterAI.
		EventManager.OnRegisterShipSize += OnRegisterAI;
	}

	private void OnDisable()
	{
		EventManager.OnRegisterShipSize -= OnRegisterAI;
	}

	void Awake()
	{
		if (Application.isPlaying == false) {
			return;
		}

		// With no trees at all nothing is configured: no components are added and bt stays unset.
		if (this.behaviortrees.Count < 1) {
			Debug.LogError("No behavoir tree's found!");
			return;
		}
			
		bt = GetComponentInChildren<BehaviorTree> ();
		navAgent = GetComponentInChildren<NavMeshAgent> ();
		SetShipPriority ();
	}

	void Update() { 
		if (Application.isPlaying == false) {
			// Edit-mode naming puts ship before AI, while AssignBehavoir at runtime puts AI first.
			transform.name = ship.ToString () + " " + AI.ToString ();
		}
	}


	private void SetShipPriority()
	{
		// 50 is the NavMeshAgent default, so this runs only while this agent still has it; every
		// ship tagged UnassignedShip then gets its index as priority, e.g. the third one found
		// gets 2.
		if (navAgent.avoidancePriority == 50) {
			var ships = GameObject.FindGameObjectsWithTag ("UnassignedShip");
			for (int i = 0; i < ships.Length; i++) {
				ships [i].GetComponentInChildren<NavMeshAgent> ().avoidancePriority = i;
			}
		}
		AssignBehavoir ();
	}

	void AssignBehavoir()
	{
		transform.name = AI.ToString () + " " + ship.ToString ();
		// For the convoy the tree is assigned before LoadScripts, so SetSpecificVariables, reached
		// through LoadScripts, can look up the Follow task in it; for enemy types the components
		// and variables are set first and the tree afterwards.
		switch (AI) {
		case AItype.ally_convoy:
			bt.ExternalBehavior = behaviortrees[0];
			LoadScripts (false);
			break;

		case AItype.enemy_ambush:
			LoadScripts (true);
			bt.ExternalBehavior = behaviortrees[1];
			break;

		case AItype.enemy_Patrol:
			LoadScripts (true);
			bt.ExternalBehavior = behaviortrees[2];
			break;

		case AItype.enemy_protector:
			LoadScripts (true);
			bt.ExternalBehavior = behaviortrees[3];
			break;

		case AItype.enemy_Wanderer:
			LoadScripts (true);
			bt.ExternalBehavior = behaviortrees[4];
			break;
		}

		if (TestingBehavoirTree != null) {
			bt.ExternalBehavior = TestingBehavoirTree;
		}
	}

	void LoadScripts(bool isEnemy)
	{
		// Holds the added health component of either kind so ForceSetHealth can be applied to it
		// afterwards.
		Health ship;
        
		if (isEnemy == true) {
			newEnemy = gameObject.AddComponent<Enemy> ();
			ship = gameObject.AddComponent<EnemyHealth> ();
			SetVariables (true);
		} else {
			newAlly = gameObject.AddComponent<AllyShip> ();
			ship = gameObject.AddComponent<AllyHealth> ();
			SetVariables (false);
		}
		// The default -1 leaves the component's own start health; any positive value replaces it
		// and resets current health to match.
		if(ForceSetHealth > 0 && ship != null)
		{
			ship.StartHealth = ForceSetHealth;
			ship.ResetHealth();
		}

		// Added for both allies and enemies, after the side-specific components.
		gameObject.AddComponent<IsShipVisibleListener>();
		gameObject.AddComponent<ShipDeath>();

	}


	void SetVariables(bool isEnemy)
	{
		if (isEnemy == true) {
			// Baseline movement values for every AI ship; SetSpecificVariables may overwrite speed
			// and rotation.
			newEnemy.Navigator = navAgent;
			newEnemy.ShipType = ship;
			newEnemy.Speed = 5;
			newEnemy.Acceleration = 0.3f;
			newEnemy.RotationSpeed = 0.3f;
		} else {
			newAlly.Navigator = navAgent;
			newAlly.ShipType = ship;
			newAlly.Speed = 5;
			newAlly.Acceleration = 0.3f;
			newAlly.RotationSpeed = 0.3f;
		}
		// Both paths end in SetTag, so the tag is set even when the specific variables are
		// skipped.
		if (setAiVariables) {
			SetSpecificVariables ();
		} else {
			SetTag ();
		}
		
	}

	void SetSpecificVariables()
	{
		if (speedValues.setSpeed == true) {
			if (AI == AItype.ally_convoy) {
				newAlly.Speed = speedValues.movementSpeed;
				newAlly.RotationSpeed = speedValues.rotationSpeed;
			} else {
				newEnemy.Speed = speedValues.movementSpeed;
				newEnemy.RotationSpeed = speedValues.rotationSpeed;
			}
			// Written to the tree too, so the tree's Speed and RotationSpeed variables hold the
			// same values as the component.
			bt.SetVariableValue ("Speed", speedValues.movementSpeed);
			bt.SetVariableValue ("RotationSpeed", speedValues.rotationSpeed);
		}

		switch (AI) {
		case AItype.ally_convoy:
			if (convoyVariables.followPlayer == true) {
				Follow follow = bt.FindTask<Follow> ();
				follow.target = GlobalVariables.Instance.GetVariable ("Player") as SharedGameObject;
			} else {
				bt.SetVariableValue ("WayPoint", convoyVariables.wayPoint);
				Debug.Log ("set target");
			}
			if (convoyVariables.useTagsForAttack == true) {
				bt.SetVariableValue ("useTags", convoyVariables.useTagsForAttack);
				bt.SetVariableValue ("TargetTag", convoyVariables.costumTag);
			} else {
				bt.SetVariableValue ("Target", convoyVariables.costumAttackTarget);
			}
			break;

		case AItype.enemy_Patrol:
			if (patrolVariables.wayPoints.Count > 0) {
				for (int i = 0; i < patrolVariables.wayPoints.Count; i++) {
					// Appends without clearing, so convertedWayPoints holds one entry per waypoint
					// only if this runs once for the object.
					patrolVariables.convertedWayPoints.Value.Add (patrolVariables.wayPoints [i]);
				}
				bt.SetVariableValue ("WayPoints", patrolVariables.convertedWayPoints.Value);
			} else {
				bt.SetVariableValue ("RandomPatrol", true);
				Debug.Log ("Patrol waypoints were empty on " + gameObject.name + ", random patrol started");
			}
			break;

		case AItype.enemy_protector:
			bt.SetVariableValue ("Leader", protectorVariables.leader);
			if (protectorVariables.otherAgents.Count > 0) {
				for (int i = 0; i < protectorVariables.otherAgents.Count; i++) {
					// Uses the object carrying the BehaviorTree found in each agent's children,
					// not the listed object itself.
					var agent = protectorVariables.otherAgents [i].GetComponentInChildren<BehaviorTree> ().gameObject;
					protectorVariables.convertedAgents.Value.Add (agent);
				}
			} else {
				var agent = GetComponentInChildren<BehaviorTree> ().gameObject;
				protectorVariables.convertedAgents.Value.Add (agent);
			}
			bt.SetVariableValue ("setAgents", protectorVariables.convertedAgents.Value);
			break;
		}
		SetTag ();
	}

	void SetTag()
	{
		if (AI == AItype.ally_convoy) {
			// The tag follows AItype alone: convoy ships become Ally, all other types Enemy.
			transform.tag = "Ally";
		} else {
			transform.tag = "Enemy";
		}
	}


	/// <summary>
	/// Read by LoadScripts; only values above zero take effect.
	/// </summary>
	[HeaderAttribute("Super hardcoded stuff that shouldn't be here")]
	public float ForceSetHealth = -1;

	/// <summary>
	/// Both start at zero, which OnRegisterAI treats as not yet registered.
	/// </summary>
	float playerShipSize, aiShipSize;

	private void OnRegisterAI( Transform tr, float size)
	{
		// Sizes come from every ship's registration; this instance keeps its own and the one whose
		// root matches the "Player" tagged object, if one is there yet.
		if (tr.root == transform) {
			aiShipSize = size;

		}else if( GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Player").transform.root == tr)
		{
			playerShipSize =  size;
		}

		// Distances are only written once both sizes are positive. Example: player size 10 and
		// this ship 20 give range 30; a convoy ally gets moveDistance 30 and stopDistance 42, an
		// enemy moveDistance 45 and stopDistance 42.
		if(aiShipSize > 0 && playerShipSize > 0)
		{	
			var range = playerShipSize + aiShipSize;

			if (AI == AItype.ally_convoy) {
				bt.SetVariableValue ("moveDistance", (float)range);
				bt.SetVariableValue ("stopDistance", (float)range *1.4f);
			}
			else
			{
				bt.SetVariableValue ("moveDistance", range * 1.5f);
				bt.SetVariableValue ("stopDistance", range * 1.4f);
			}
		
		}
	}
}
