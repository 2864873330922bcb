/*
 * Keeps on-screen markers for registered objective icons. Each frame it drops destroyed icons,
 * orders the rest from far to near and places each one. Targets in front of the camera are
 * projected and clamped inside the screen margins, and they get an arrow when clamped. Targets
 * behind the camera are mirrored across the camera's forward axis and pushed to the screen edge in
 * their direction. Every marker also shows its distance scaled by UnitScale.
 */
#region

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

#endregion

namespace WelbeVel.Hud {
	public class HudObjective : MonoBehaviour {
		public float UnitScale = 1f;
		public string UnitType = "M";
		public Vector2 Offset;
		public Camera Camera;

		protected static HudObjective _instance;
		protected CanvasScaler _canvasScaler;
		protected List<ObjectiveIcon> _objectiveIcons = new List<ObjectiveIcon>();

		/// <summary>
		/// Lazily found through FindObjectOfType when no instance is cached.
		/// </summary>
		public static HudObjective Instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<HudObjective>();
				}
				return _instance;
			}
		}

		protected virtual void Awake() {
			if (_instance != null)
				_instance = this;
			if (Camera == null)
				Camera = Camera.main;

			_canvasScaler = GetComponentInParent<CanvasScaler>();
		}

		protected virtual void LateUpdate() {
            if (Camera.main == null)
	        {
		        return;
	        }

            // Icons whose objects were destroyed compare equal to null and are dropped here.
            _objectiveIcons.RemoveAll(icon => icon == null);

            // Sorted by squared distance, farthest first; the sibling indexes set below make
            // nearer markers draw later, and so on top.
            _objectiveIcons = _objectiveIcons.OrderByDescending(icon => Vector3.SqrMagnitude(Camera.main.transform.position - icon.transform.position)).ToList();

			for (int i = 0; i < _objectiveIcons.Count; i++) {
				var icon = _objectiveIcons[i];

				if (icon != null) {
					icon.UIIcon.transform.SetSiblingIndex(i);
					SetObjective(icon);
				}
			}
		}

		public void RegisterIcon(ObjectiveIcon objectiveIcon) {
			if (_objectiveIcons.Contains(objectiveIcon))
				return;

			// The UI icon is reparented under this HUD with its transform reset. An icon without a
			// UIIcon is never registered.
			if (objectiveIcon.UIIcon != null) {
				objectiveIcon.UIIcon.transform.parent = transform;
				objectiveIcon.UIIcon.transform.position = Vector3.zero;
				objectiveIcon.UIIcon.transform.localScale = Vector3.one;
				objectiveIcon.UIIcon.transform.localRotation = Quaternion.identity;
				objectiveIcon.UIIcon.gameObject.SetActive(true);

				_objectiveIcons.Add(objectiveIcon);
			} else {
				Debug.LogWarning("UIIcon is NULL");
			}
		}

		public void RemoveIcon(ObjectiveIcon objectiveIcon) {
			objectiveIcon.UIIcon.gameObject.SetActive(false);
			_objectiveIcons.Remove(objectiveIcon);
		}

		protected void SetObjective(ObjectiveIcon icon) {
			// Margins are multiplied by the canvas scale so they stay the same size in canvas
			// units.
			var offset = Offset * _canvasScaler.transform.localScale.x;
			// A positive dot product with the forward vector means the target is in front of the
			// camera.
			if (Vector3.Dot(icon.transform.position - Camera.main.transform.position, Camera.main.transform.forward) > 0) {
				Vector3 screenPoint;
                // True means the target is off screen. The marker then sits on the edge, with an
                // arrow facing the side it was clamped to.
                if (ClampWorldToViewportScreen(icon.transform.position, offset + icon.ScreenOffset * _canvasScaler.transform.localScale.x, out screenPoint)) {
					icon.SetArrowActive(true);

					Alignment r = GetPointAlignment(GetCenterRotation(screenPoint));
					icon.SetTextAlignment(r);
					icon.SetArrowRotation(GetCornerRotation(r));
				} else {
					icon.SetArrowActive(false);
					icon.SetTextAlignment(Alignment.Bottem);
				}

				icon.SetUnit(UnitType, Vector3.Distance(Camera.main.transform.position, icon.transform.position) * UnitScale);
                icon.UIIcon.transform.position = screenPoint;
			} else {
				float d = Vector3.Distance(icon.transform.position, Camera.main.transform.position);
				var toIcon = Vector3.Normalize(icon.transform.position - Camera.main.transform.position);
				// Reflecting across the plane whose normal is forward flips the behind component
				// to the front, so the projected point lands on the target's side.
				Vector3 n = Vector3.Reflect(toIcon, Camera.main.transform.forward);

				Vector3 screenPoint;
                ClampWorldToViewportScreen(Camera.main.transform.position + n * d, offset + icon.ScreenOffset * _canvasScaler.transform.localScale.x, out screenPoint);

				float centerRotation = GetCenterRotation(screenPoint);

                // The projected point is replaced by where a ray from the screen center at that
                // angle meets the screen edge.
                screenPoint = FindClosedPointInCorner(centerRotation, offset + icon.ScreenOffset * _canvasScaler.transform.localScale.x);

				Alignment alignment = GetPointAlignment(GetCenterRotation(screenPoint));
				icon.SetArrowActive(true);
                icon.UIIcon.transform.position = screenPoint;
				icon.SetArrowRotation(GetCornerRotation(alignment));
				icon.SetTextAlignment(alignment);

				icon.SetUnit(UnitType, Vector3.Distance(Camera.main.transform.position, icon.transform.position) * UnitScale);
			}
		}

        /// <summary>
        /// Returns true when the viewport point was outside 0..1 on either axis. The screen point
        /// is kept between the offset and the screen size minus the offset. Example: width 1000 and
        /// viewport x 1.2 give 1, then 1000, then 1000 minus offset.x.
        /// </summary>
        protected bool ClampWorldToViewportScreen(Vector3 pos, Vector2 screenOffset, out Vector3 screenPoint) {
            screenPoint = Vector3.zero;
            Vector3 viewportPoint = Camera.WorldToViewportPoint(pos);
            bool clampedX = false;
            bool clampedY = false;

            clampedX = Clamp(viewportPoint.x, out viewportPoint.x, 0, 1);
            clampedY = Clamp(viewportPoint.y, out viewportPoint.y, 0, 1);

            screenPoint.x = Mathf.Clamp(viewportPoint.x * Screen.width, screenOffset.x, Screen.width - screenOffset.x);
            screenPoint.y = Mathf.Clamp(viewportPoint.y * Screen.height, screenOffset.y, Screen.height - screenOffset.y);

            screenPoint.z = pos.z;

            return clampedX || clampedY;
        }

        /// <summary>
        /// Returns the angle in degrees of the vector from the point to the screen center, in
        /// -180..180. A point left of center gives 0, below gives 90, above gives -90 and right
        /// gives 180.
        /// </summary>
        protected float GetCenterRotation(Vector2 ScreenPos) {
            Vector2 centerOfScreen = new Vector2();
            centerOfScreen.x = Screen.width / 2;
            centerOfScreen.y = Screen.height / 2;
            return Mathf.Atan2(centerOfScreen.y - ScreenPos.y, centerOfScreen.x - ScreenPos.x) * Mathf.Rad2Deg;
        }

        protected float GetCornerRotation(Alignment alignment) {
            // Arrow z-rotation for each edge; None falls through to 0, the same as Bottem.
            switch (alignment) {
            case Alignment.Top:
                return 180f;
            case Alignment.Bottem:
                return 0;
            case Alignment.Right:
                return 90;
            case Alignment.Left:
                return -90;
            }

            return 0;
        }

        protected Alignment GetPointAlignment(float rotation) {
            Vector2 centerOfScreen = new Vector2();
            centerOfScreen.x = Screen.width / 2;
            centerOfScreen.y = Screen.height / 2;
            
            // 180 minus CornerAngle is the angle to a screen corner. For 1920×1080, CornerAngle is
            // about 150.6 and its complement about 29.4, so 29.4..150.6 is bottom, -150.6..-29.4
            // is top, under 29.4 in magnitude is left and over 150.6 is right. Exact boundary
            // angles return None.
            float CornerAngle = Mathf.Atan2(Screen.width, Screen.height) * Mathf.Rad2Deg + 90;

            if (rotation < CornerAngle && rotation > 180 - CornerAngle) { // bottem
                return Alignment.Bottem;
            } else if (rotation > -CornerAngle && rotation < -(180 - CornerAngle)) { // top
                return Alignment.Top;
            } else if (Mathf.Abs(rotation) < 180 - CornerAngle) { // Left
                return Alignment.Left;
            } else if (Mathf.Abs(rotation) > CornerAngle) { // Right
                return Alignment.Right;
            }

            return Alignment.None;
        }

		/// <summary>
		/// Intersects a ray from the center at the given angle with the edge that GetPointAlignment
		/// picks. Example: Left at 10° on 1920×1080 gives y = 960·tan(-10°) ≈ -169, so y ≈ 371 and
		/// x = 0.
		/// </summary>
		private Vector2 FindClosedPointInCorner(float rotation, Vector2 screenOffset) {
			Vector2 centerOfScreen = new Vector2();
			centerOfScreen.x = Screen.width / 2;
			centerOfScreen.y = Screen.height / 2;
            Alignment corner = GetPointAlignment(rotation);
			Vector2 clampedPos = Vector2.zero;
			switch (corner) {
                case Alignment.Left:
					clampedPos.y = centerOfScreen.x * Mathf.Tan(-rotation * Mathf.Deg2Rad);
					clampedPos.y = Mathf.Clamp(centerOfScreen.y + clampedPos.y, 0, Screen.height);
					clampedPos.x = 0;
				break;
                case Alignment.Right:
					clampedPos.y = centerOfScreen.x * Mathf.Tan(rotation * Mathf.Deg2Rad);
					clampedPos.y = Mathf.Clamp(centerOfScreen.y + clampedPos.y, 0, Screen.height);
					clampedPos.x = Screen.width;
				break;
                case Alignment.Top:
					clampedPos.x = centerOfScreen.y * Mathf.Tan((-rotation + 90) * Mathf.Deg2Rad);
					clampedPos.x = Mathf.Clamp(centerOfScreen.x + clampedPos.x, 0, Screen.width);
					clampedPos.y = Screen.height;
				break;
                case Alignment.Bottem:
					clampedPos.x = centerOfScreen.y * Mathf.Tan((rotation + 90) * Mathf.Deg2Rad);
					clampedPos.x = Mathf.Clamp(centerOfScreen.x + clampedPos.x, 0, Screen.width);
					clampedPos.y = 0;
				break;
			}

			// Keeps the edge point inside the same margins used for on-screen markers.
			clampedPos.x = Mathf.Clamp(clampedPos.x, screenOffset.x, Screen.width - screenOffset.x);
			clampedPos.y = Mathf.Clamp(clampedPos.y, screenOffset.y, Screen.height - screenOffset.y);

			return clampedPos;
		}

		/// <summary>
		/// Returns whether value lay outside [min, max]; clampValue receives the clamped value in
		/// every case.
		/// </summary>
		public static bool Clamp(float value, out float clampValue, float min, float max) {
			clampValue = value;
			if (value < min) {
				clampValue = min;
				return true;
			} else if (value > max) {
				clampValue = max;
				return true;
			}
			return false;
		}
	}
}
