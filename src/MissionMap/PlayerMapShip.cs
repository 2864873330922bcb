/*
 * Moves the player's ship on the mission map from touch input and turns staying near a targeted
 * enemy into a combat start. MissionMapEvents deliver touch, drag and release. The handlers pick,
 * in this order, an enemy under the ray, a tap on the ship, the nearest selectable map location in
 * reach, or a NavMesh point on the water, and lock it as the target. Update re-aims at a moving
 * enemy, runs the combat countdown and redraws the path line. Map locations arrive through icon
 * register and remove events, and the map pose saved in PlayerData carries the ship's position
 * across scene loads into Awake.
 */
using static Database;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel;

namespace MissionMap
{
	public class PlayerMapShip : MapCharacter
	{
		public enum TargetType { Enemy, Location }
		public ShipType ShipType = default(ShipType);
		public Texture lineTexture, lineEnemyTexture;
		public Transform DefaultLocation = null;

		/// <summary>
		/// For enemy targets this is the enemy's root transform; for locations it is the location's
		/// own transform. It is only read while lockedTarget is true.
		/// </summary>
		private Transform lockedTransform = null;
		private bool lockedTarget = false;
		private TargetType targetType = TargetType.Enemy;
		private Camera mapCamera = null;
		private LineRenderer lineRenderer = null;
		private Vector3[] pathPoints = null;
		private bool drawingPath = false;
		[SerializeField] private SpriteRenderer targetSprite = null;
		[SerializeField] private Transform playerMarker = null;
		private TriggerObject playerTrigger = null;

		/// <summary>
		/// Set when a touch goes down near the ship, and by any drag or a second finger. On release
		/// these decide whether a tap on the ship enters a location.
		/// </summary>
		protected bool touchStartedOnPlayer = false;
		protected bool dragStarted = false;
		private bool initiatingCombat = false;
		private float initiateCombatTime = 0f;
		private Transform combatTarget = null;

		public LayerMask WaterLayer, EnemyLayer;

		private MapLocation[] mapLocations = null;
		/// <summary>
		/// Distances are stored squared so they can be compared with Vector3.SqrMagnitude without a
		/// square root. 70 * 70 = 4900 gives a combat range of 70 units.
		/// </summary>
		private const float COMBAT_RANGE = 70f * 70f;
		/// <summary>
		/// Seconds the locked enemy must stay in range before combat starts.
		/// </summary>
		private const float COMBAT_TIMER_DURATION = 1.75f;
		private const float VISUAL_PATH_SMOOTHNESS = 1.0f;
		/// <summary>
		/// Both equal 3600, which is a 60-unit radius around the ship or a location.
		/// </summary>
		private const float SHIP_CLICK_DISTANCE = 60f * 60f;
		private const float LOCATION_TOUCH_DISTANCE = 60f * 60f;

		private const string COLLISION_LAYER = "MapShip";
		private int collisionLayerIndex = 0;
		/// <summary>
		/// Fingers currently down, increased on touch and decreased on release.
		/// </summary>
		private int touchCount = 0;

		private List<GenericTarget> additionalTargets;
		/// <summary>
		/// Gets each ship combat was started against, and is cleared when a countdown is cancelled.
		/// </summary>
		private List<Transform> oldCombatTargets = new List<Transform>();
		private List<MapLocation> mapLocationsList = new List<MapLocation>();


		protected override void OnEnable()
		{
			base.OnEnable();

			MissionMapEvents.OnMapDrag += UpdatePosition;
			MissionMapEvents.OnMapTouch += MapTouched;
			MissionMapEvents.OnMapRelease += MapReleased;
			MissionMapEvents.OnRequestPlayer += OnRequestPlayer;
			MissionMapEvents.OnShipBecameInactive += OnShipEnteringDestination;

			MissionMapEvents.OnRegisterMapIcon += OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon += OnRemoveMapIcon;

			MissionMapEvents.OnPortClicked += OnPortClicked;
			MissionMapEvents.OnCameraZoom += OnCameraZoom;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			MissionMapEvents.OnMapDrag -= UpdatePosition;
			MissionMapEvents.OnMapTouch -= MapTouched;
			MissionMapEvents.OnMapRelease -= MapReleased;
			MissionMapEvents.OnRequestPlayer -= OnRequestPlayer;
			MissionMapEvents.OnShipBecameInactive -= OnShipEnteringDestination;

			MissionMapEvents.OnRegisterMapIcon -= OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon -= OnRemoveMapIcon;

			MissionMapEvents.OnPortClicked -= OnPortClicked;
			MissionMapEvents.OnCameraZoom -= OnCameraZoom;
		}

		protected override void Awake()
		{
			base.Awake();

			// The nav agent stays off until a destination is chosen. Each new target calls
			// NavAgentSetActive(true).
			navAgent.enabled = false;

			collisionLayerIndex = LayerMask.NameToLayer(COLLISION_LAYER);

			//set position override scene start
			if (PlayerData.LocationSet.Property)
			{
				// Restores the pose saved by StartCombat or the treasure accept handler before the
				// previous scene load.
				_transform.position = PlayerData.MapLocation;
				_transform.eulerAngles = PlayerData.MapRotation;
			}
			else
			{
				_transform.position = DefaultLocation.position;
				_transform.rotation = DefaultLocation.rotation;
			}
			// The height is always forced to DefaultLocation's y, even for a restored position, so
			// DefaultLocation must be assigned in both cases.
			_transform.position = new Vector3(_transform.position.x, DefaultLocation.position.y, _transform.position.z);
			// Setting targetPos to the current position leaves no movement pending at scene start.
			targetPos = _transform.position;

			dragStarted = false;
			drawingPath = false;
			initiatingCombat = false;

			lineRenderer = GetComponentInChildren<LineRenderer>();
			targetSprite.enabled = false;
			// The sprite and marker are unparented so they do not turn with the ship. DrawPath
			// places the sprite at the path end, and LateUpdate moves the marker.
			targetSprite.transform.SetParent(null);

			playerMarker.SetParent(null);
			playerMarker.gameObject.SetActive(true);
			playerMarker.eulerAngles = new Vector3(playerMarker.eulerAngles.x, -0.0f, playerMarker.eulerAngles.z);
			lineRenderer.startWidth = lineRenderer.endWidth = 1.5f;

			mapCamera = Camera.main;
			playerTrigger = GetComponentInChildren<TriggerObject>();
			// Starts empty so the location loops run safely before any icon registers.
			mapLocations = new MapLocation[0];
			touchCount = 0;

			SpawnMesh(Singleton<Account>.Instance.CurrentShipId.Property, collisionLayerIndex, FactionType.None);
		}

		/// <summary>
		/// A locked enemy is re-targeted every frame because it moves, while location targets are
		/// set only once. When paused, the path is still tracked and drawn, but the combat
		/// countdown does not advance.
		/// </summary>
		protected override void Update()
		{
			//if paused
			if (this.paused)
			{
				//if has locked target
				if (lockedTarget)
				{
					//if targeted ship
					if (targetType == TargetType.Enemy)
						SetMapTarget(lockedTransform.position);
				}

				base.Update();

				DrawPath();
				return;
			}

			//if has locked target
			if (lockedTarget)
			{
				//if targeted ship
				if (targetType == TargetType.Enemy)
					SetMapTarget(lockedTransform.position);
			}

			base.Update();

			UpdateCombat();
			DrawPath();
		}

		private void LateUpdate()
		{
			// Copies only x and z and keeps the marker's own height. This runs after Update has
			// moved the ship.
			playerMarker.position = new Vector3(_transform.position.x, playerMarker.position.y, _transform.position.z);
		}

		private void MapTouched(Vector3 touchPos)
		{
			touchCount++;
			// The first finger gives a count of 1, so no drag. A second finger makes it 2, and the
			// gesture is treated as a drag.
			dragStarted = touchCount > 1 ? true : false;

			//ray cast under mouse position
			Ray camRay = mapCamera.ScreenPointToRay(touchPos);
			RaycastHit camHit;
			CameraTarget cameraTargetType = MissionMapEvents.RequestCameraTargetType();

			//if ship hit
			if (Physics.Raycast(camRay, out camHit, 1000.0f, EnemyLayer))
			{
				SetEnemyTarget(camHit.transform);

				return;
			}

			//else if water hit
			if (Physics.Raycast(camRay, out camHit, 1000.0f, WaterLayer))
			{
				//if touch is on player
				if (Vector3.SqrMagnitude(camHit.point - _transform.position) < SHIP_CLICK_DISTANCE)
				{
					touchStartedOnPlayer = true;
					return;
				}

				//get closest map location to touch
				float closestDistance = float.PositiveInfinity;
				float newDistance = 0f;
				int closestIndex = -1;

				//foreach map location
				for (int i = 0; i < mapLocations.Length; i++)
				{
					//if location is selectable
					if (mapLocations[i].Selectable)
					{
						//get dist between touch point and location
						if (closestDistance > (newDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - camHit.point)))
						{
							//update closest data
							closestDistance = newDistance;
							closestIndex = i;
						}
					}
				}


				//if a location is near a touch
				if (closestIndex != -1 && closestDistance < LOCATION_TOUCH_DISTANCE)
				{
					SetLocationTarget(closestIndex);

					return;
				}
			}
		}

		private void MapReleased(Vector3 releasePos)
		{
			touchCount--;
			// Lifting a finger ends path drawing, so the next drag must start near the ship again.
			drawingPath = false;

			//ray cast under mouse position
			Ray camRay = mapCamera.ScreenPointToRay(releasePos);
			RaycastHit camHit;
			CameraTarget cameraTargetType = MissionMapEvents.RequestCameraTargetType();


			//if water hit
			if (Physics.Raycast(camRay, out camHit, Mathf.Infinity, WaterLayer))
			{
				//if touch warts and ends on player
				if (touchStartedOnPlayer && Vector3.SqrMagnitude(camHit.point - _transform.position) < SHIP_CLICK_DISTANCE)
				{
					// A press and release on the ship without dragging enters the nearest
					// selectable location within 60 units of the release point. If no location is
					// that close, nothing is entered.
					if (!dragStarted)
					{
						float closestDistance = float.PositiveInfinity;
						float newDistance = 0f;
						int closestIndex = -1;

						//foreach map location
						for (int i = 0; i < mapLocations.Length; i++)
						{
							//if location is selectable
							if (mapLocations[i].Selectable)
							{
								//get dist between touch point and location
								if (closestDistance > (newDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - camHit.point)))
								{
									//update closest data
									closestDistance = newDistance;
									closestIndex = i;
								}
							}
						}

						if (closestIndex != -1 && Vector3.SqrMagnitude(camHit.point - mapLocations[closestIndex].transform.position) < SHIP_CLICK_DISTANCE)
						{
							//if treasure location
							if (mapLocations[closestIndex] is MapTreasure)
							{
								MapTreasure loc = mapLocations[closestIndex] as MapTreasure;
								PlayerData.CurrentTreasureID = loc.TreasureID;

								//enter location
								MissionMapEvents.EnterTreasureLocation();
							}
							else
							{
								//enter location
								switch (mapLocations[closestIndex].LocationType)
								{
									case LocationType.Hub:
										MissionMapEvents.EnterHub();
										break;
									case LocationType.Settlement:
										MissionMapEvents.EnterSettlement(mapLocations[closestIndex].LocationID, mapLocations[closestIndex].ShopData);
										break;
								}
							}
						}
					}

					touchStartedOnPlayer = false;
					// After a tap on the ship, if the camera is following the player, any enemy
					// target is released and the agent stops.
					if (cameraTargetType == CameraTarget.Player)
						SetEnemyTarget();

					MissionMapEvents.PlayerClicked();
				}
				//else if toch wasn't on a location when released
				else if (!dragStarted)
				{
					//get closest map location to touch
					float closestDistance = float.PositiveInfinity;
					float newDistance = 0f;
					int closestIndex = -1;

					//foreach map location
					for (int i = 0; i < mapLocations.Length; i++)
					{
						//if location is selectable
						if (mapLocations[i].Selectable)
						{
							//get dist between touch point and location
							if (closestDistance > (newDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - camHit.point)))
							{
								//update closest data
								closestDistance = newDistance;
								closestIndex = i;
							}
						}
					}

					//if location too far was clicked
					if (closestIndex == -1 || Vector3.SqrMagnitude(camHit.point - mapLocations[closestIndex].transform.position) > SHIP_CLICK_DISTANCE)
					{
						if (!Physics.Raycast(camRay, out RaycastHit enemyHit, Mathf.Infinity, EnemyLayer))	//ray cast under mouse position
						{
							// Snaps the point to the NavMesh within 1000 units. Points closer than
							// MIN_DESTINATION_DISTANCE to the ship are ignored.
							if (NavMesh.SamplePosition(camHit.point, out NavMeshHit navHit, 1000f, Physics.AllLayers))
							{
								if (Vector3.SqrMagnitude(navHit.position - _transform.position) > MIN_DESTINATION_DISTANCE)
								{
									NavAgentSetActive(true);
									// The old lock is dropped first; otherwise Update would keep
									// overwriting the new destination with the enemy's position.
									if (lockedTarget)
										SetTargetsNull();

									SetMapTarget(navHit.position);
								}
							}
						}
					}
				}
			}

			touchStartedOnPlayer = false;
		}

		private void UpdatePosition(Vector3 dragPosition, Vector3 dragDelta)
		{
			Ray camRay = mapCamera.ScreenPointToRay(dragPosition);
			RaycastHit camHit;
			CameraTarget cameraTargetType = MissionMapEvents.RequestCameraTargetType();

			// Any drag marks the gesture as a drag, so the following release will not count as a
			// tap.
			dragStarted = true;

			//if already drawing path and hoving over an enemy
			if (drawingPath && Physics.Raycast(camRay, out camHit, Mathf.Infinity, EnemyLayer))
			{
				SetEnemyTarget(camHit.transform);
			}
			//if hit water
			else if (Physics.Raycast(camRay, out camHit, Mathf.Infinity, WaterLayer))
			{
				if (!drawingPath)
				{
					//if drag doesn't start over the player, move the camera
					if (Vector3.SqrMagnitude(camHit.point - _transform.position) > SHIP_CLICK_DISTANCE)
					{
						MissionMapEvents.CameraDrag(dragPosition, dragDelta);
						return;
					}
					else if (cameraTargetType == CameraTarget.Free && !touchStartedOnPlayer)
					{
						MissionMapEvents.CameraDrag(dragPosition, dragDelta);
						return;
					}

					drawingPath = true;
				}

				float closestDistance = float.PositiveInfinity;
				float newDistance = 0f;
				int closestIndex = -1;

				//foreach map location
				for (int i = 0; i < mapLocations.Length; i++)
				{
					//if location is selectable
					if (mapLocations[i].Selectable)
					{
						//get dist between touch point and location
						if (closestDistance > (newDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - camHit.point)))
						{
							//update closest data
							closestDistance = newDistance;
							closestIndex = i;
						}
					}
				}

				//if location is near touch
				if (closestIndex != -1 && closestDistance < LOCATION_TOUCH_DISTANCE)
				{
					SetLocationTarget(closestIndex);

					return;
				}

				//if drag ends on water
				if (NavMesh.SamplePosition(camHit.point, out NavMeshHit navHit, 1000f, Physics.AllLayers))
				{
					if (Vector3.SqrMagnitude(navHit.position - _transform.position) > MIN_DESTINATION_DISTANCE)
					{
						NavAgentSetActive(true);
						if (lockedTarget)
							SetTargetsNull();

						SetMapTarget(navHit.position);
					}
				}
			}
		}

		private void DrawPath()
		{
			//If there is no target, don't target the line renderer
			if (!targetSet)
			{
				targetSprite.enabled = false;
				lineRenderer.enabled = false;
				return;
			}

			//get path
			path = new NavMeshPath();
			// The path is recomputed every frame from the current position, so the line shrinks as
			// the ship moves.
			NavMesh.CalculatePath(_transform.position, targetPos, Physics.AllLayers, path);

			//set draw path points
			pathPoints = new Vector3[Mathf.Max(path.corners.Length + 1, 2)];
			pathPoints[0] = new Vector3(_transform.position.x, path.corners.Length > 0 ? path.corners[0].y : _transform.position.y, _transform.position.z);
			if (path.corners.Length == 0)
			{
				pathPoints[1] = targetPos;
			}
			else {
				for (int i = 0; i < path.corners.Length; i++)
				{
					pathPoints[i + 1] = path.corners[i];
				}
			}

			lineRenderer.positionCount = pathPoints.Length;
			for (int i = 0; i < pathPoints.Length; i++)
			{
				// Points are written in reverse order and raised by 0.75. With 4 points, the ship
				// goes to index 3 and the last corner to index 0.
				lineRenderer.SetPosition(pathPoints.Length - (i + 1), new Vector3(pathPoints[i].x, pathPoints[i].y + 0.75f, pathPoints[i].z));
			}

			//if path is visible and ship is paused or moving
			if (pathPoints.Length > 0 && paused || navAgent.desiredVelocity != Vector3.zero)
			{
				targetSprite.transform.position = pathPoints[pathPoints.Length - 1];
				targetSprite.enabled = true;
				lineRenderer.enabled = true;
			}
			else
			{
				targetSprite.enabled = false;
				lineRenderer.enabled = false;
			}


			// A paused ship that is already at its target shows no line or sprite.
			if (paused && targetPos == _transform.position)
			{
				targetSprite.enabled = false;
				lineRenderer.enabled = false;
			}
		}

		/// <summary>
		/// A two-phase state machine. The idle phase looks for the locked enemy touching the ship's
		/// trigger, and the countdown phase reports progress and starts combat after
		/// COMBAT_TIMER_DURATION.
		/// </summary>
		private void UpdateCombat()
		{
			//if player not initiating combat
			if (!initiatingCombat)
			{
				//if no target or target is not a ship
				if (!lockedTarget || lockedTransform == null || targetType != TargetType.Enemy)
					return;

				//foreach currently collided objects with player
				for (int i = 0; i < playerTrigger.Collisions.Count; i++)
				{
					//if possible combat match
					if (playerTrigger.Collisions[i].Transform.root == lockedTransform.root && Vector3.SqrMagnitude(_transform.position - playerTrigger.Collisions[i].Transform.position) < COMBAT_RANGE)
					{
						//set up initiation state
						initiatingCombat = true;
						initiateCombatTime = Time.time;
						combatTarget = lockedTransform;
						break;
					}
				}
			}
			else     //else if player initiating combat
			{
				//if player target different or target is out of range
				if (lockedTransform != combatTarget || Vector3.SqrMagnitude(_transform.position - combatTarget.position) > COMBAT_RANGE)
				{
					//update UI
					MissionMapEvents.UpdateCombatTimer(0f);

					//reset initiation state
					initiatingCombat = false;
					combatTarget = null;

					oldCombatTargets.Clear();
				}
				else    //combat in progress
				{
					//update UI
					MissionMapEvents.UpdateCombatTimer(Mathf.Clamp01((Time.time - initiateCombatTime) / COMBAT_TIMER_DURATION));

					//if combat is elapsed
					if ((Time.time - initiateCombatTime) > COMBAT_TIMER_DURATION)
					{
						// The enemy's ShipData is read from the MapShip on the target's root and
						// stored before the combat event fires.
						PlayerData.CurrentEnemy = combatTarget.root.GetComponent<MapShip>().ShipData;
						StartCombat(combatTarget);

						MissionMapEvents.UpdateCombatTimer(0f);

						//reset initiation state
						initiatingCombat = false;
						oldCombatTargets.Add(combatTarget);
						combatTarget = null;
						// Clearing the targets means Update stops following that ship after combat
						// starts.
						SetTargetsNull();
					}
				}
			}
		}

		/// <summary>
		/// Reaching the stopping distance triggers nothing here; combat is started only by
		/// UpdateCombat.
		/// </summary>
		public override void OnWithinStoppingDistance()
		{
		}

		private void OnShipEnteringDestination(Transform ship)
		{
			if (lockedTarget)
			{
				//if ship is the current target, release it
				if (ship.transform.root == lockedTransform)
					SetEnemyTarget();
			}
		}

		/// <summary>
		/// Clears location highlights before moving, so a plain water or enemy destination leaves
		/// no location marked.
		/// </summary>
		private void SetMapTarget(Vector3 mapTarget)
		{
			SetLocationTargetsNull();
			SetTarget(mapTarget);
		}

		private void SetTargetsNull()
		{
			// Releases through the handler matching the current target type, so each kind resets
			// its own state.
			switch (targetType)
			{
				case (TargetType.Enemy):
					SetEnemyTarget();
					break;

				case (TargetType.Location):
					SetLocationTarget();
					break;

				default:
					SetTargetNull();
					break;
			}
		}

		private void SetTargetNull()
		{
			SetLocationTargetsNull();
			lineRenderer.material.SetTexture("_MainTex", lineTexture);
			lockedTarget = false;
			lockedTransform = null;
			targetSet = false;
			NavAgentSetActive(false);
			MissionMapEvents.ShipTargetReleased();
		}

		/// <summary>
		/// Called without an argument, this releases the lock and stops the agent. With an enemy,
		/// it locks the enemy's root but sets no destination; Update supplies one every frame.
		/// </summary>
		private void SetEnemyTarget(Transform enemy = null)
		{
			SetLocationTargetsNull();
			if (enemy == null)
			{
				lineRenderer.material.SetTexture("_MainTex", lineTexture);
				lockedTarget = false;
				lockedTransform = null;
				targetSet = false;
				NavAgentSetActive(false);
				MissionMapEvents.ShipTargetReleased();
				return;
			}

			NavAgentSetActive(true);
			lineRenderer.material.SetTexture("_MainTex", lineEnemyTexture);
			lockedTarget = true;
			targetType = TargetType.Enemy;
			lockedTransform = enemy.transform.root;

			MissionMapEvents.ShipTargeted(lockedTransform);
		}

		private void SetLocationTarget(int locationIndex = -1)
		{
			SetLocationTargetsNull();
			// Announces a release to listeners on every call, including when switching from an
			// enemy to a location.
			MissionMapEvents.ShipTargetReleased();
			if (locationIndex == -1)
			{
				lineRenderer.material.SetTexture("_MainTex", lineTexture);
				lockedTarget = false;
				lockedTransform = null;
				targetSet = false;
				NavAgentSetActive(false);

				return;
			}

			NavAgentSetActive(true);
			lineRenderer.material.SetTexture("_MainTex", lineEnemyTexture);
			lockedTarget = true;
			targetType = TargetType.Location;
			// The location is flagged as targeted, and its position is set as the destination
			// once.
			lockedTransform = mapLocations[locationIndex]._transform;
			mapLocations[locationIndex].isTargeted = true;

			SetTarget(lockedTransform.position);
		}

		private void SetLocationTargetsNull()
		{
			for (int i = 0; i < mapLocations.Length; i++)
			{
				mapLocations[i].isTargeted = false;
			}
		}

		private void StartCombat(Transform target)
		{
			// Saves the ship's pose so Awake can restore it when the map scene loads again.
			PlayerData.MapLocation = _transform.position;
			PlayerData.MapRotation = _transform.eulerAngles;

			MissionMapEvents.StartCombat(target);
		}

		private Transform OnRequestPlayer()
		{
			return transform;
		}

		private void OnRegisterMapIcon(Transform iconTransform, Location location, Vector2 offset)
		{
			mapLocationsList.Add(iconTransform.GetComponent<MapLocation>());
			// The array is rebuilt from the list on each change, so the location loops read a
			// plain array.
			mapLocations = mapLocationsList.ToArray();
		}

		private void OnRemoveMapIcon(Transform iconTransform)
		{
			mapLocationsList.Remove(iconTransform.GetComponent<MapLocation>());
			mapLocations = mapLocationsList.ToArray();
		}

		public class GenericTarget
		{
			public Transform Transform;

			public GenericTarget(Transform transform)
			{
				Transform = transform;
			}
		}

		private void OnPortClicked()
		{
			// Every hub gets SetLocationTarget in turn, so with several hubs the last one in the
			// array stays targeted.
			for (int i = 0; i < mapLocations.Length; i++)
			{
				if (mapLocations[i].LocationType == LocationType.Hub)
					SetLocationTarget(i);
			}
		}

		/// <summary>
		/// Values are interpolated linearly by zoom. At zoom 0.5 the line width is 2, the texture
		/// tiling is 0.13 and the target scale is 20. Tiling decreases as zoom grows because its
		/// MAX is below its MIN.
		/// </summary>
		private const float WIDTH_MIN = 1f, WIDTH_MAX = 3f, PATH_TILING_MIN = 0.2f, PATH_TILING_MAX = 0.06f, TARGET_SCALE_MIN = 10.0f, TARGET_SCALE_MAX = 30f;
		private void OnCameraZoom(float zoom)
		{
			//update locked sprite scale
			float newScale = TARGET_SCALE_MIN + (TARGET_SCALE_MAX - TARGET_SCALE_MIN) * zoom;
			lineRenderer.startWidth = lineRenderer.endWidth = WIDTH_MIN + (WIDTH_MAX - WIDTH_MIN) * zoom;
			lineRenderer.material.SetTextureScale("_MainTex", new Vector2(PATH_TILING_MIN + (PATH_TILING_MAX - PATH_TILING_MIN) * zoom, 1f));
			targetSprite.transform.localScale = new Vector3(newScale, newScale, newScale);
		}
	}
}
