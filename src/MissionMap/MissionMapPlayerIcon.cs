/*
 * Keeps two screen-edge markers on the map canvas: one for the player ship, shown while the camera
 * follows a target, and one for the port, shown only while the port is off screen. Each frame
 * Update projects the world position into viewport space, pulls off-screen points onto the screen
 * border, converts the result to canvas coordinates and turns the matching arrow toward that point
 * from the canvas centre. The camera target mode arrives through MissionMapEvents, and icon clicks
 * are sent back through it.
 */
using UnityEngine;

namespace MissionMap
{
	public class MissionMapPlayerIcon : MonoBehaviour
	{
		public RectTransform PlayerIcon, PlayerArrow, PortIcon, PortArrow;
		public GameObject IconOffScreen;
		public GameObject IconOnScreen;
		public Vector2 screenScale;

		/// <summary>
		/// portTransform is found by tag once in Start and stays null when no object carries the
		/// tag, which keeps the port marker hidden.
		/// </summary>
		private Transform playerTransform, portTransform;
		private RectTransform canvasRect;
		private Camera mainCam;

		private CameraTarget cameraTarget;

		private void OnEnable()
		{
			MissionMapEvents.OnCameraTargetChanged += OnCameraTargetChanged;
		}

		private void OnDisable()
		{
			MissionMapEvents.OnCameraTargetChanged -= OnCameraTargetChanged;
		}

		private void Start()
		{
			playerTransform = MissionMapEvents.RequestPlayer();

			var port = GameObject.FindGameObjectWithTag("MissionMapPort");
			if (port != null) 
			{
				portTransform = port.transform;
			}

			// The root's sizeDelta serves as the canvas size in every viewport-to-canvas
			// conversion below.
			canvasRect = PlayerIcon.root.GetComponent<RectTransform>();

			mainCam = Camera.main;

			IconOffScreen.SetActive(false);
			IconOnScreen.SetActive(false);
		}

		private void Update()
		{
			Vector2 newPos = new Vector2(0, 0);

			// In Free mode the player marker is skipped; OnCameraTargetChanged has already hidden
			// both player icon objects.
			if (cameraTarget != CameraTarget.Free)
			{

				Vector2 viewport = mainCam.WorldToViewportPoint(playerTransform.position);

				// Subtracting 0.5 centres the viewport on the screen middle, so a point is on
				// screen only when both components lie within ±0.5.
				viewport = new Vector2(viewport.x - 0.5f, viewport.y - 0.5f);

				if (Mathf.Abs(viewport.x) > 0.5f || Mathf.Abs(viewport.y) > 0.5f)
				{
					IconOffScreen.SetActive(true);
					IconOnScreen.SetActive(false);

					// Scaling by 0.5 over the larger component moves the point onto the screen
					// edge along the same direction, e.g. (1.0, 0.25) becomes (0.5, 0.125), which
					// is viewport (1.0, 0.625) on the right edge.
					if (Mathf.Abs(viewport.x) > Mathf.Abs(viewport.y))
					{
						float factor = 0.5f / Mathf.Abs(viewport.x);
						viewport *= factor;
					}
					else
					{
						float factor = 0.5f / Mathf.Abs(viewport.y);
						viewport *= factor;
					}

					viewport = new Vector2(viewport.x + 0.5f, viewport.y + 0.5f);

					// Viewport to canvas offset from the centre is x * width - width / 2, so x =
					// 1.0 on an 800-wide canvas gives 400; screenScale then scales this edge
					// position.
					newPos = new Vector2((viewport.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x,
						(viewport.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
				}
				else
				{
					IconOffScreen.SetActive(false);
					IconOnScreen.SetActive(true);

					viewport = new Vector2(viewport.x + 0.5f, viewport.y + 0.5f);

					newPos = new Vector2(viewport.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
						viewport.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
				}

				PlayerIcon.anchoredPosition = newPos;

				// 57.29578 converts radians to degrees; Atan2(x, y) measures clockwise from
				// straight up, and the angle is negated because a positive z rotation turns
				// counterclockwise.
				float rotationAngle = 57.29578f * Mathf.Atan2(PlayerIcon.anchoredPosition.x, PlayerIcon.anchoredPosition.y);

				PlayerArrow.eulerAngles = new Vector3(0, 0, -rotationAngle);
			}

			if (portTransform != null) 
			{
				Vector2 viewport = mainCam.WorldToViewportPoint(portTransform.position);

				viewport = new Vector2 (viewport.x - 0.5f, viewport.y - 0.5f);

				if (Mathf.Abs (viewport.x) > 0.5f || Mathf.Abs (viewport.y) > 0.5f) {
					PortIcon.gameObject.SetActive (true);

					if (Mathf.Abs (viewport.x) > Mathf.Abs (viewport.y)) {
						float factor = 0.5f / Mathf.Abs (viewport.x);
						viewport *= factor;
					} else {
						float factor = 0.5f / Mathf.Abs (viewport.y);
						viewport *= factor;
					}

					viewport = new Vector2 (viewport.x + 0.5f, viewport.y + 0.5f);

					newPos = new Vector2 ((viewport.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x,
						(viewport.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
				} else 
				{
					PortIcon.gameObject.SetActive (false);
				}
			} 
			else if (PortIcon.gameObject.activeSelf)
			{
				PortIcon.gameObject.SetActive(false);
			}

			// Runs even when the port icon is hidden; newPos then holds the value left by the
			// player marker, or zero.
			PortIcon.anchoredPosition = newPos;

			float rotation = 57.29578f * Mathf.Atan2(PortIcon.anchoredPosition.x, PortIcon.anchoredPosition.y);

			PortArrow.eulerAngles = new Vector3(0, 0, -rotation);
		}

		private void OnCameraTargetChanged(CameraTarget target)
		{
			cameraTarget = target;

			if (cameraTarget == CameraTarget.Free)
			{
				IconOffScreen.SetActive(false);
				IconOnScreen.SetActive(false);
			}
		}

		public void OnIconClicked()
		{
			MissionMapEvents.PlayerClicked();
		}

		public void OnPortClicked()
		{
			MissionMapEvents.PortClicked();
		}
	}
}
