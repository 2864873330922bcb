/*
 * A static message board for the sea map: senders call a raiser, and whoever has subscribed to the
 * matching event gets the call, so map, camera, menus, maze and UI never hold references to each
 * other. Request methods work the same way but hand back the answer of a subscribed Func, or null
 * or default when nobody is listening. The class also keeps a ship-mesh pool, a dictionary of
 * stacks keyed by ship id, which SendToShipPool fills and RequestFromShipPool drains. Because
 * everything is static, subscribers stay registered until they remove themselves, so a listener
 * must unsubscribe when it goes away or it keeps being called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Hub;

namespace MissionMap
{
	/// <summary>
	/// Static sea-map events. Each raiser does nothing when no one listens; a request returns
	/// the default (null) when no one answers. The map also keeps the pool of ship meshes here.
	/// </summary>
	public static class MissionMapEvents
	{
		#region Ships
		public static event Action<Transform> OnShipPathComplete;
		public static void ShipPathComplete(Transform ship)
		{
			// The null check matters because raising an event with no subscribers would throw a
			// NullReferenceException; every raiser below uses the same guard.
			if (OnShipPathComplete != null)
			{
				OnShipPathComplete(ship);
			}
		}

		public static event Action<Transform> OnRegisterShip;
		public static void RegisterShip(Transform ship)
		{
			if (OnRegisterShip != null)
			{
				OnRegisterShip(ship);
			}
		}

		public static event Action<Transform> OnShipBecameActive;
		public static void ShipBecameActive(Transform ship)
		{
			if (OnShipBecameActive != null)
			{
				OnShipBecameActive(ship);
			}
		}

		public static event Action<Transform> OnShipBecameInactive;
		public static void ShipBecameInactive(Transform ship)
		{
			if (OnShipBecameInactive != null)
			{
				OnShipBecameInactive(ship);
			}
		}

		public static event Action<Transform> OnShipTargeted;
		public static void ShipTargeted(Transform ship)
		{
			if (OnShipTargeted != null)
			{
				OnShipTargeted(ship);
			}
		}

		/// <summary>
		/// Takes no ship, so listeners must remember on their own which ship OnShipTargeted last
		/// announced.
		/// </summary>
		public static event Action OnShipTargetReleased;
		public static void ShipTargetReleased()
		{
			if (OnShipTargetReleased != null)
			{
				OnShipTargetReleased();
			}
		}

		public static event Action OnTutorialDisableShipInfo;
		public static void TutorialDisableShipInfo()
		{
			if (OnTutorialDisableShipInfo != null)
			{
				OnTutorialDisableShipInfo();
			}
		}

		public static event Action<Transform> OnStartCombat;
		public static void StartCombat(Transform ship)
		{
			if (OnStartCombat != null)
			{
				OnStartCombat(ship);
			}
		}

		/// <summary>
		/// Raised when the tutorial ship is reached; nothing listens to it yet.
		/// </summary>
		public static event Action OnCombatTutorialShip;
		public static void CombatTutorialShip()
		{
			if (OnCombatTutorialShip != null)
			{
				OnCombatTutorialShip();
			}
		}
		#endregion

		#region Ship pool
		/// <summary>
		/// Ship meshes that finished their path, kept by ship id for the next ship of that kind.
		/// </summary>
		private static readonly Dictionary<string, Stack<Transform>> shipPool = new Dictionary<string, Stack<Transform>>();

		/// <summary>
		/// Deactivates the mesh and keeps it for RequestFromShipPool.
		/// </summary>
		public static void SendToShipPool(Transform shipMesh, string shipId)
		{
			// A null mesh or an empty id is dropped without a trace: the mesh stays active and is
			// not pooled.
			if (shipMesh == null || string.IsNullOrEmpty(shipId))
			{
				return;
			}

			Stack<Transform> stack;
			// The first mesh sent for an id creates that id's stack, so no id has to be registered
			// up front.
			if (!shipPool.TryGetValue(shipId, out stack))
			{
				stack = new Stack<Transform>();
				shipPool.Add(shipId, stack);
			}

			// The mesh is deactivated before it is stored, and RequestFromShipPool hands it back
			// still inactive, so the caller has to activate it again.
			shipMesh.gameObject.SetActive(false);
			// A stack hands out the most recently pooled mesh first: if A and then B are sent
			// under the same id, requests return B, then A, then null.
			stack.Push(shipMesh);
		}

		/// <summary>
		/// A pooled mesh of that ship id, or null when none is left. Meshes destroyed with their
		/// scene are skipped.
		/// </summary>
		public static Transform RequestFromShipPool(string shipId)
		{
			Stack<Transform> stack;
			if (string.IsNullOrEmpty(shipId) || !shipPool.TryGetValue(shipId, out stack))
			{
				return null;
			}

			// Popped entries are removed for good, so a destroyed mesh is checked only once. With
			// A below a destroyed B, the first request drops B and returns A.
			while (stack.Count > 0)
			{
				Transform shipMesh = stack.Pop();
				if (shipMesh != null)
				{
					return shipMesh;
				}
			}
			// Reached when the stack was empty or held only destroyed meshes; the empty stack
			// stays in the dictionary and is reused by the next send for that id.
			return null;
		}
		#endregion

		#region Map icons
		public static event Action<Transform, Database.Location, Vector2> OnRegisterMapIcon;
		public static void RegisterMapIcon(Transform iconTransform, Database.Location location, Vector2 offset)
		{
			if (OnRegisterMapIcon != null)
			{
				OnRegisterMapIcon(iconTransform, location, offset);
			}
		}

		public static event Action<Transform> OnRemoveMapIcon;
		public static void RemoveMapIcon(Transform iconTransform)
		{
			if (OnRemoveMapIcon != null)
			{
				OnRemoveMapIcon(iconTransform);
			}
		}
		#endregion

		#region Quests and menus
		public static event Func<LocationID, Quest[]> OnRequestSettlementQuests;
		public static Quest[] RequestSettlementQuests(LocationID settlement)
		{
			if (OnRequestSettlementQuests != null)
			{
				// With several subscribers, every one of them runs, but only the last one's array
				// is returned; a caller must be ready for null when nobody answers.
				return OnRequestSettlementQuests(settlement);
			}
			return null;
		}

		public static event Action<int> OnAcceptQuest;
		public static void AcceptQuest(int questID)
		{
			if (OnAcceptQuest != null)
			{
				OnAcceptQuest(questID);
			}
		}

		/// <summary>
		/// Combat timer progress, 0..1.
		/// </summary>
		public static event Action<float> OnUpdateCombatTimer;
		public static void UpdateCombatTimer(float progress)
		{
			if (OnUpdateCombatTimer != null)
			{
				OnUpdateCombatTimer(progress);
			}
		}

		public static event Action<bool> OnMapPaused;
		public static void MapPaused(bool paused)
		{
			if (OnMapPaused != null)
			{
				OnMapPaused(paused);
			}
		}

		/// <summary>
		/// A map menu opened: the ships on the map stop until it closes.
		/// </summary>
		public static void OpenMenu()
		{
			// No count of open menus is kept, so if two menus are open, closing one already
			// resumes the map.
			MapPaused(true);
		}

		/// <summary>
		/// The map menu closed: the ships carry on.
		/// </summary>
		public static void CloseMenu()
		{
			MapPaused(false);
		}

		public static event Action<LocationID, ShopData> OnEnterSettlement;
		public static void EnterSettlement(LocationID settlement, ShopData shopData)
		{
			if (OnEnterSettlement != null)
			{
				OnEnterSettlement(settlement, shopData);
			}
		}

		public static event Action OnEnterHub;
		public static void EnterHub()
		{
			if (OnEnterHub != null)
			{
				OnEnterHub();
			}
		}

		public static event Action OnShowMainQuest;
		public static void ShowMainQuest()
		{
			if (OnShowMainQuest != null)
			{
				OnShowMainQuest();
			}
		}

		public static event Action OnShowStoryQuest;
		public static void ShowStoryQuest()
		{
			if (OnShowStoryQuest != null)
			{
				OnShowStoryQuest();
			}
		}

		public static event Action OnEnterTreasureLocation;
		public static void EnterTreasureLocation()
		{
			if (OnEnterTreasureLocation != null)
			{
				OnEnterTreasureLocation();
			}
		}
		#endregion

		#region Camera
		public static event Action<Touch, Touch> OnMapPinch;
		/// <summary>
		/// Touch is a struct, so listeners receive copies of both touches as they were when the
		/// pinch was raised.
		/// </summary>
		public static void MapPinch(Touch touchOne, Touch touchTwo)
		{
			if (OnMapPinch != null)
			{
				OnMapPinch(touchOne, touchTwo);
			}
		}

		/// <summary>
		/// This is a separate event from MapDrag, even with the same arguments; a listener
		/// subscribed to one never hears the other.
		/// </summary>
		public static event Action<Vector3, Vector3> OnCameraDrag;
		public static void CameraDrag(Vector3 dragPosition, Vector3 dragDelta)
		{
			if (OnCameraDrag != null)
			{
				OnCameraDrag(dragPosition, dragDelta);
			}
		}

		public static event Func<CameraTarget> OnRequestCameraTargetType;
		public static CameraTarget RequestCameraTargetType()
		{
			if (OnRequestCameraTargetType != null)
			{
				return OnRequestCameraTargetType();
			}
			// A real answer equal to the type's default value can't be told apart from the case
			// where nobody answered.
			return default(CameraTarget);
		}

		public static event Action<CameraTarget> OnCameraTargetChanged;
		public static void CameraTargetChanged(CameraTarget target)
		{
			if (OnCameraTargetChanged != null)
			{
				OnCameraTargetChanged(target);
			}
		}

		/// <summary>
		/// Camera zoom, 0..1.
		/// </summary>
		public static event Action<float> OnCameraZoom;
		public static void CameraZoom(float zoom)
		{
			if (OnCameraZoom != null)
			{
				OnCameraZoom(zoom);
			}
		}

		public static event Action OnPlayerClicked;
		public static void PlayerClicked()
		{
			if (OnPlayerClicked != null)
			{
				OnPlayerClicked();
			}
		}
		#endregion

		#region Touch and player
		public static event Action<Vector3, Vector3> OnMapDrag;
		public static void MapDrag(Vector3 dragPosition, Vector3 dragDelta)
		{
			if (OnMapDrag != null)
			{
				OnMapDrag(dragPosition, dragDelta);
			}
		}

		public static event Action<Vector3> OnMapTouch;
		public static void MapTouch(Vector3 touchPosition)
		{
			if (OnMapTouch != null)
			{
				OnMapTouch(touchPosition);
			}
		}

		public static event Action<Vector3> OnMapRelease;
		public static void MapRelease(Vector3 releasePosition)
		{
			if (OnMapRelease != null)
			{
				OnMapRelease(releasePosition);
			}
		}

		public static event Action OnPortClicked;
		public static void PortClicked()
		{
			if (OnPortClicked != null)
			{
				OnPortClicked();
			}
		}

		public static event Func<Transform> OnRequestPlayer;
		public static Transform RequestPlayer()
		{
			if (OnRequestPlayer != null)
			{
				// As with every Func request here, only the last subscriber's answer is returned;
				// null means nobody answered.
				return OnRequestPlayer();
			}
			return null;
		}

		public static event Func<Inventory> OnRequestShipInventory;
		public static Inventory RequestShipInventory()
		{
			if (OnRequestShipInventory != null)
			{
				return OnRequestShipInventory();
			}
			return null;
		}

		public static event Func<Inventory> OnRequestWarehouseInventory;
		public static Inventory RequestWarehouseInventory()
		{
			if (OnRequestWarehouseInventory != null)
			{
				return OnRequestWarehouseInventory();
			}
			return null;
		}
		#endregion

		#region Maze
		public static event Action OnMazeFinished;
		public static void MazeFinished()
		{
			if (OnMazeFinished != null)
			{
				OnMazeFinished();
			}
		}

		public static event Action<Transform> OnUpdateMazePoints;
		public static void UpdateMazePoints(Transform checkPoint)
		{
			if (OnUpdateMazePoints != null)
			{
				OnUpdateMazePoints(checkPoint);
			}
		}

		/// <summary>
		/// Asks the maze for its current checkpoint; the maze answers through the callback.
		/// </summary>
		public static event Action<Action<Transform>> OnRequestMazePoints;
		/// <summary>
		/// If nothing listens, the callback is never invoked, so the caller must not rely on
		/// receiving a checkpoint; whether it runs before this method returns depends on the
		/// listener.
		/// </summary>
		public static void RequestMazePoints(Action<Transform> callback)
		{
			if (OnRequestMazePoints != null)
			{
				OnRequestMazePoints(callback);
			}
		}
		#endregion
	}
}
