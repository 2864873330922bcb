/*
 * Base for ships that move on the mission map. A child NavMeshAgent plans the route and supplies a
 * desired velocity; Navigation turns that into a smoothed forward speed and yaw rate; FixedUpdate
 * drives the Rigidbody along the character's forward axis. The agent is put back at the
 * character's origin every Update, so the body, not the agent, does the moving. Update also checks
 * the remaining distance and calls the virtual OnWithinStoppingDistance and OnPathComplete hooks
 * for subclasses. Map pause events freeze and restore the Rigidbody, and any destination set while
 * paused waits until resume.
 */
using UnityEngine;
using UnityEngine.AI;
using WelbeVel.Utility;
using System;
using WelbeVel;
using DG.Tweening;

namespace MissionMap
{
	public abstract class MapCharacter : MonoBehaviour
	{
		[Header("Character Movement")]
		public float Speed;
		public float Acceleration;
		public float RotationSpeed;
		public float RotationMultiplier;
		public float AgentSpeed = 20f;
		public float AgentAngularSpeed;
		[SerializeField] protected Transform MeshParent;

		public event EventManager.Event OnTargetSet;

		protected float steerInput;
		protected float throttleInput;
		protected float brakeInput;

		protected float currentSpeed;
		protected float currentRotation;
		protected float speedIncrease;

		protected Transform _transform;
		protected NavMeshAgent navAgent;
		protected Vector3 targetPos;
		protected bool targetSet;
		protected NavMeshPath path;

		public Rigidbody Rigidbody;
		protected bool paused;

		protected Vector3 pausedVelocity;
		protected Vector3 pausedAngularVelocity;

		protected Transform shipMesh;
		protected ShipInfo shipInfo;

		protected bool sailsActive;

		protected Tween[] _tweens;

		/// <summary>
		/// Treated as a squared distance: Awake sets the agent's stopping distance to its square
		/// root, 40 units.
		/// </summary>
		public const float MIN_DESTINATION_DISTANCE = 1600f;


		protected virtual void OnEnable()
		{
			// Subscribe to game events
			MissionMapEvents.OnMapPaused += OnMapPaused;
		}
		protected virtual void OnDisable()
		{
			// Unsubscribe from game events
			MissionMapEvents.OnMapPaused -= OnMapPaused;
			sailsActive = false;
		}

		protected virtual void Awake()
		{
			_transform 						= transform;
			targetPos 						= _transform.position;

			// Requires a NavMeshAgent on this object or a child, since the next lines configure it
			// straight away.
			navAgent 						= GetComponentInChildren<NavMeshAgent>();
			navAgent.speed 					= AgentSpeed;
			navAgent.angularSpeed 			= AgentAngularSpeed;
			navAgent.stoppingDistance 		= Mathf.Sqrt( MIN_DESTINATION_DISTANCE );

			Rigidbody 						= GetComponent<Rigidbody>();

			targetSet						= false;
		}

		protected virtual void SpawnMesh( string shipId, int collisionLayerIndex, FactionType faction = FactionType.None )
		{
			sailsActive = false;

			// A pooled mesh is reused when one is available; only otherwise is the ship prefab
			// looked up by id and instantiated under MeshParent.
			shipMesh = MissionMapEvents.RequestFromShipPool( shipId );

			if( shipMesh == null )
			{
				Database.Ship ship = Singleton<Database>.Instance.GetShip( shipId );
				if( ship != null )
				{
					shipInfo = ship.Prefab.GetComponent<ShipInfo>();
					if( shipInfo == null )
					{
						Debug.LogError("No ShipInfo component found on ship retrieved from database" );
					}
					shipMesh = Instantiate( ship.Prefab, MeshParent ).transform;
					shipInfo = shipMesh.gameObject.GetComponent<ShipInfo>();
					shipInfo.DisableFlag();
				}
			}
			else
			{
				shipMesh.SetParent( MeshParent );
			}

			// Reset because a pooled mesh keeps whatever local transform it last had.
			shipMesh.localPosition 			= new Vector3( 0f, 0f, 0f );
			shipMesh.localEulerAngles 		= new Vector3( 0f, 0f, 0f );
			shipMesh.localScale 			= new Vector3( 1f, 1f, 1f );
			shipMesh.gameObject.SetActive( true );

			SetMeshLayer( shipMesh.gameObject, collisionLayerIndex );
		}

		protected virtual void Update()
		{
			if( paused )
			{
				// Keeps the agent on the character even while paused, since the agent otherwise
				// advances on its own.
				navAgent.transform.localPosition = Vector3.zero;
				return;
			}

			// OnWithinStoppingDistance fires every frame the agent stays in range. OnPathComplete
			// fires once, when the path is gone or the body has nearly stopped (squared speed
			// under 0.05, about 0.22 units per second), and targetSet is then false.
			if( targetSet && !navAgent.pathPending && navAgent.remainingDistance <= navAgent.stoppingDistance )
			{
				OnWithinStoppingDistance();
				if (!navAgent.hasPath || Rigidbody.velocity.sqrMagnitude < 0.05f)
				{
					targetSet = false;
					OnPathComplete();
				}
			}
			Navigation();
			navAgent.transform.localPosition = Vector3.zero;
		}

		public void SetTarget( Vector3 _targetPos )
		{
			targetPos = _targetPos;

			NavAgentSetActive( true );
			// While paused, the destination is only stored in targetPos; OnMapPaused sends it
			// again on resume.
			if( !paused )
			{
				navAgent.SetDestination( targetPos );
				endPoint = targetPos;
			}
			targetSet = true;

			if( OnTargetSet != null )
			{
				OnTargetSet();
			}
		}

		protected Vector3 startPoint, endPoint;
		/// <summary>
		/// Places the character directly, without moving the agent. It picks a random point on the
		/// navmesh route between the two points and faces the next corner. If no route is found, it
		/// goes at the start point facing the end point.
		/// </summary>
		public void MoveToRandomPointOnPath( Vector3 _startPoint, Vector3 _endPoint )
		{
			NavMeshPath path = new NavMeshPath();
			NavMesh.CalculatePath(_startPoint, _endPoint, -1, path);

			if(path.corners.Length == 0)
			{
				_transform.position = _startPoint;
				// 57.29578 converts radians to degrees; Atan2 of the x and z offsets gives the yaw
				// measured from the world +z axis.
				float degrees = 57.29578f * Mathf.Atan2( _endPoint.x- _startPoint.x, _endPoint.z - _startPoint.z );
				_transform.eulerAngles = new Vector3( 0f, degrees, 0f );
			}
			else
			{
				// The int Range excludes its maximum, so the segment index is 0..corners-2 and
				// point + 1 is a valid corner; with 3 corners, segment 0 or 1 is chosen.
				int point = UnityEngine.Random.Range( 0, path.corners.Length - 1 );
				Vector3 placePos = path.corners[ point ] + ( path.corners[ point + 1 ] - path.corners[ point ] ) * UnityEngine.Random.Range( 0f, 1f ) ;
				_transform.position = placePos;
				float degrees = 57.29578f * Mathf.Atan2( path.corners[ point + 1 ].x- placePos.x, path.corners[ point + 1 ].z - placePos.z );
				_transform.eulerAngles = new Vector3( 0f, degrees, 0f );
			}

			startPoint = _transform.position;
			endPoint = _endPoint;
		}

		protected virtual void FixedUpdate()
		{
			if( paused )
			{
				return;
			}
			if( Rigidbody != null )
			{
				Rigidbody.velocity = transform.forward * currentSpeed;
			}
		}


		public virtual void OnWithinStoppingDistance()
		{

		}

		public virtual void OnPathComplete()
		{

		}

		public virtual void OnClickEvent()
		{

		}

		protected virtual void Navigation()
		{
			var localDesiredVelocity 	= transform.InverseTransformDirection(navAgent.desiredVelocity);
			// The absolute value means a backward desired velocity still gives forward speed,
			// because the body only ever moves along its own forward axis.
			var localSpeed				= Mathf.Abs(localDesiredVelocity.z);

			// this accelerates
			if( localSpeed != currentSpeed ) 
			{
				// Mathf.Lerp clamps its factor to 0..1; with Acceleration 2 at 60 frames per
				// second, about 3.3% of the gap closes each frame.
				currentSpeed = Mathf.Lerp( currentSpeed, localSpeed, Time.deltaTime * Acceleration );
			}

			// this does the rotation
			// rotates left or rights depending on whether backwards or forwards 
			if (localDesiredVelocity.z < 0f && Mathf.Abs(localDesiredVelocity.z) > Mathf.Abs(localDesiredVelocity.x))
			{
				// When the target lies mostly behind, the yaw rate follows the backward component
				// instead of the sideways one, so the ship keeps turning round instead of stalling
				// when x is near zero.
				currentRotation 	= Mathf.Lerp( currentRotation, RotationMultiplier * localDesiredVelocity.z,  Time.deltaTime * RotationSpeed );
			}
			else if(localDesiredVelocity.x != currentRotation)
			{
				currentRotation = Mathf.Lerp( currentRotation, RotationMultiplier * localDesiredVelocity.x,  Time.deltaTime * RotationSpeed );
			}
			transform.Rotate( Vector3.up * Time.deltaTime * currentRotation );
		}

		protected void NavAgentSetActive( bool active )
		{
			// While paused, a request to enable is ignored, and a request to disable becomes a
			// target at the current position, so on resume the ship is sent to where it already
			// is.
			if( paused )
			{
				if( !active )
				{
					SetTarget( _transform.position );
				}
				return;
			}

			navAgent.enabled = active;
		}

		protected virtual void OnMapPaused( bool _paused )
		{
			if( _paused )
			{
				// Velocities are saved before zeroing so that resuming restores the same motion;
				// resuming also calls SetTarget with targetPos, which sets targetSet to true
				// again.
				pausedVelocity = Rigidbody.velocity;
				pausedAngularVelocity = Rigidbody.angularVelocity;
				Rigidbody.velocity = new Vector3( 0f, 0f, 0f );
				Rigidbody.angularVelocity = new Vector3( 0f, 0f, 0f );
				paused = _paused;
			}
			else
			{
				Rigidbody.velocity = pausedVelocity;
				Rigidbody.angularVelocity = pausedAngularVelocity;
				paused = _paused;
				SetTarget( targetPos );
			}
		}

		protected void SetMeshLayer( GameObject go, int layerIndex )
		{
			go.SetLayerRecursively( layerIndex );

		}
	}
}
