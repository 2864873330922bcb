/*
 * Draws up to two floating info panels on the map canvas: one on the enemy ship nearest the focus,
 * and one on the ship the player has targeted when that is a different ship. Ships register and
 * toggle visibility through MissionMapEvents. Each frame Update picks the nearest enabled ship,
 * places a panel at its screen position, turns the panel away from the player and fills it from
 * the ship's EnemyShipData. previousTarget and previousPlayerTarget record which ships are already
 * shown, so a panel fades in only when it switches to a new ship.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MissionMap
{
	public class MissionMapShipInfo : MonoBehaviour
	{
		public GameObject ShipInfoPrefab;

		private int shipCount;

		private Transform target, playerTarget, previousTarget, previousPlayerTarget;
		private RectTransform infoRect, targetInfoRect, canvasRect;

		private MissionMapShipInfoUI shipInfoUI, targetShipInfoUI;

		private Camera mainCam;

		/// <summary>
		/// While false, Update selects the nearest ship again every frame.
		/// </summary>
		bool targetLockOn = false;

		/// <summary>
		/// Entries hold ship root transforms, and shipCount is kept equal to the list length by
		/// OnRegisterShip.
		/// </summary>
		private List<ShipInfo> shipInfo = new List<ShipInfo>();

		private Transform player;

		private float currentZoom;
		private const float ZOOM_SCALE = 0.4f;

		private void OnEnable()
		{
			MissionMapEvents.OnRegisterShip += OnRegisterShip;
			MissionMapEvents.OnShipBecameInactive += OnHideIndividualShipInfo;
			MissionMapEvents.OnShipBecameActive += OnShowIndividualShipInfo;
			MissionMapEvents.OnShipTargeted += OnShipTargeted;
			MissionMapEvents.OnShipTargetReleased += OnTargetReleased;
			MissionMapEvents.OnCameraZoom += OnCameraZoom;
			MissionMapEvents.OnTutorialDisableShipInfo += OnTutorialDisableShipInfo;
		}

		private void OnDisable()
		{
			MissionMapEvents.OnRegisterShip -= OnRegisterShip;
			MissionMapEvents.OnShipBecameInactive -= OnHideIndividualShipInfo;
			MissionMapEvents.OnShipBecameActive -= OnShowIndividualShipInfo;
			MissionMapEvents.OnShipTargeted -= OnShipTargeted;
			MissionMapEvents.OnShipTargetReleased -= OnTargetReleased;
			MissionMapEvents.OnCameraZoom -= OnCameraZoom;
			MissionMapEvents.OnTutorialDisableShipInfo -= OnTutorialDisableShipInfo;
		}

		private void Awake()
		{
			canvasRect = transform.root.GetComponent<RectTransform>();

			mainCam = Camera.main;

			infoRect = GameObject.Instantiate(ShipInfoPrefab, transform, false).GetComponent<RectTransform>();
			infoRect.gameObject.SetActive(false);
			shipInfoUI = infoRect.GetComponent<MissionMapShipInfoUI>();

			targetInfoRect = GameObject.Instantiate(ShipInfoPrefab, transform, false).GetComponent<RectTransform>();
			targetInfoRect.gameObject.SetActive(false);
			targetShipInfoUI = targetInfoRect.GetComponent<MissionMapShipInfoUI>();
		}

		private void Start()
		{
			player = MissionMapEvents.RequestPlayer();
		}

		private void Update()
		{
			if (!targetLockOn)
			{
				target = null;
				float closest = float.PositiveInfinity;

				// In Free camera mode nearness is the squared distance from the viewport centre on
				// screen; otherwise it is the world distance to the player ship.
				if (MissionMapEvents.RequestCameraTargetType() == CameraTarget.Free)
				{
					Vector2 vCentre = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

					for (int i = 0; i < shipCount; ++i)
					{
						if (!shipInfo[i].Enabled)
						{
							continue;
						}

						Vector2 viewport = (Vector2)mainCam.WorldToViewportPoint(shipInfo[i].Target.position) - new Vector2(0.5f, 0.5f);

						if (closest > Vector2.SqrMagnitude(viewport))
						{
							vCentre = viewport;
							closest = Vector2.SqrMagnitude(viewport);
							target = shipInfo[i].Target;
						}
					}
				}
				else
				{
					var centre = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

					if (player == null)
					{
						// Without a player ship, Update returns here and both panels keep their
						// previous state this frame.
						return;
					}

					for (int i = 0; i < shipCount; ++i)
					{
						if (!shipInfo[i].Enabled)
						{
							continue;
						}
						
						if (closest > Vector3.SqrMagnitude(shipInfo[i].Target.position - player.position))
						{
							centre = shipInfo[i].Target.position;
							closest = Vector3.SqrMagnitude(centre - player.position);
							target = shipInfo[i].Target;
						}
					}
				}
			}

			if (target == null)
			{
				infoRect.gameObject.SetActive(false);
			}
			else
			{
				// Fades in only for a ship the nearest panel did not show before and that the
				// target panel is not already showing.
				if (target != previousTarget && target != playerTarget)
				{
					shipInfoUI.FadeIn();
					previousTarget = target;
				}

				infoRect.gameObject.SetActive(true);
				Vector2 viewportPosition = mainCam.WorldToViewportPoint(target.position);
				// Viewport to canvas offset from the centre: viewport (0.75, 0.5) on an 800x600
				// canvas gives (200, 0).
				Vector2 newPos = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

				Vector2 PlayerPos;
				viewportPosition = mainCam.WorldToViewportPoint(player.position);
				PlayerPos = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
						viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

				infoRect.anchoredPosition = newPos;

				infoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);

				// Angle from the panel toward the player, clockwise from up in degrees; adding 180
				// turns the panel to face away from the player, and SetCounterRotation applies the
				// opposite turn so its content groups keep their authored angles.
				float rotationAngle = 57.29578f * Mathf.Atan2(PlayerPos.x - infoRect.anchoredPosition.x, PlayerPos.y - infoRect.anchoredPosition.y);

				infoRect.eulerAngles = new Vector3(0, 0, -rotationAngle + 180.0f);

				shipInfoUI.SetCounterRotation(rotationAngle + 180.0f);

				EnemyShipData data = target.GetComponent<MapShip>().ShipData;

				shipInfoUI.SetLevel(data.Level);
				shipInfoUI.SetLevelBar(data.LevelBarAmount);
				shipInfoUI.SetCargo(data.CargoAmount, data.HasQuestItem());
				shipInfoUI.SetFaction(data.Faction, data.HasQuestFaction());
			}

			// With no target, or when the target is the nearest ship, only the nearest panel is
			// shown; recording previousTarget stops a second fade-in later on that ship.
			if (playerTarget == null || playerTarget == target)
			{
				previousPlayerTarget = playerTarget;

				if (target == playerTarget)
				{
					previousTarget = playerTarget;
				}

				targetInfoRect.gameObject.SetActive(false);
			}
			else
			{
				if (playerTarget != previousPlayerTarget)
				{
					targetShipInfoUI.FadeIn();
					previousPlayerTarget = playerTarget;
				}

				targetInfoRect.gameObject.SetActive(true);
				Vector2 viewportPosition = mainCam.WorldToViewportPoint(playerTarget.position);
				Vector2 newPos = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

				Vector2 PlayerPos;
				viewportPosition = mainCam.WorldToViewportPoint(player.position);
				PlayerPos = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
						viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

				targetInfoRect.anchoredPosition = newPos;

				float rotationAngle = 57.29578f * Mathf.Atan2(PlayerPos.x - targetInfoRect.anchoredPosition.x, PlayerPos.y - targetInfoRect.anchoredPosition.y);

				targetInfoRect.eulerAngles = new Vector3(0, 0, -rotationAngle + 180.0f);

				targetShipInfoUI.SetCounterRotation(rotationAngle + 180.0f);

				targetInfoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);

				EnemyShipData data = playerTarget.GetComponent<MapShip>().ShipData;

				targetShipInfoUI.SetLevel(data.Level);
				targetShipInfoUI.SetLevelBar(data.LevelBarAmount);
				targetShipInfoUI.SetCargo(data.CargoAmount, data.HasQuestItem());
				targetShipInfoUI.SetFaction(data.Faction, data.HasQuestFaction());
			}
		}

		private void OnShowIndividualShipInfo(Transform shipTransform)
		{
			for (int i = 0; i < shipCount; ++i)
			{
				// Matching by root lets any child transform stand for its ship, and every matching
				// entry is updated.
				if (shipTransform.root == shipInfo[i].Target)
				{
					shipInfo[i].Enabled = true;
				}
			}
		}

		private void OnHideIndividualShipInfo(Transform shipTransform)
		{
			for (int i = 0; i < shipCount; ++i)
			{
				if (shipTransform.root == shipInfo[i].Target)
				{
					shipInfo[i].Enabled = false;
				}
			}
		}

		private void OnRegisterShip(Transform shipTransform)
		{
			// New ships start disabled, and Update ignores them until OnShipBecameActive enables
			// them.
			shipInfo.Add(new ShipInfo());
			shipInfo[shipInfo.Count - 1].Target = shipTransform.root;
			shipInfo[shipInfo.Count - 1].Enabled = false;
			shipCount++;
		}

		private void OnShipTargeted(Transform ship)
		{
			// If the nearest panel already shows the old target ship, recording it as
			// previousTarget keeps it from fading in again once it is only the nearest ship.
			if (target == previousPlayerTarget)
			{
				previousTarget = previousPlayerTarget;
			}

			playerTarget = ship.root;
		}

		private void OnTargetReleased()
		{
			playerTarget = null;
			previousPlayerTarget = null;
		}

		private void OnCameraZoom(float zoom)
		{
			// Zoom 0 gives a scale of 1 and zoom 1 gives 0.6; Update applies currentZoom again
			// every frame.
			currentZoom = 1.0f - ZOOM_SCALE * zoom;

			infoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);

			targetInfoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);
		}

		private void OnTutorialDisableShipInfo()
		{
			// Disabling this object afterwards also removes every event subscription through
			// OnDisable.
			shipInfoUI.gameObject.SetActive(false);
			targetShipInfoUI.gameObject.SetActive(false);

			this.gameObject.SetActive(false);
		}

		private class ShipInfo
		{
			public Transform Target;
			public bool Enabled;
		}
	}
}
