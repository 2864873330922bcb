/*
 * Moves the map camera either by following a target transform or by sliding freely under drag
 * input, and zooms by easing the field of view toward a pinch-set target. Pinch and drag handlers
 * only store fovTarget and dragFactor, which Update then consumes each frame. Update first turns
 * the field of view into a 0 to 1 zoom fraction. That fraction blends the camera offset and the
 * map limits, which then clamp the position. Dragging switches CameraTarget to Free and clicking
 * the player switches it back, each announced through CameraTargetChanged.
 */
using UnityEngine;

namespace MissionMap
{
    public class MissionMapCamera : MonoBehaviour
    {
        public Transform
            Target;
        public Vector3
            MinOffset,
            MaxOffset;
        Vector3
            lerpedOffset;
        public Vector3
            CameraLimits;

        private Camera
            cam;

        private float
            curPosX,
            curPosZ;
        private Vector3
            targetPos;
        private Vector3
            dragFactor;

        private float
            dirX,
            dirZ;

        public float
            CameraSpeed = 60f,
            DecaySpeed = 60f;
        private float
            fovTarget;

        public CameraTarget
            CameraTarget;

        private float
            scaledDeltaTime;

        public Vector3
            MapLimitsMin,
            MapLimitsMax;
        Vector3
            mapLimits = Vector3.zero;

        private const float FOV_MAX = 90f,
            FOV_START = 80f,
            FOV_MIN = 50f,
            FOV_SHIP_INFO = 45f;

        public float
            DRAG_MAX = 1500f,
            DRAGMULTIPLIER = 5250f;
        public float
            DragDecaySpeed = 10f;

        private const float FOV_MULTIPLIER = 400f;
        public float zoomLerpMultiplier = 120f;

        public const float BASE_ZOOM_DRAG_VALUE = 6f;
        [SerializeField]
        private AnimationCurve DragSpeedCurve = null;

        public float ExtraY = 0;

        private float curZoom;
        private float curDrag;

        private Transform _transform;

        private void OnEnable()
        {
            MissionMapEvents.OnMapPinch += OnMapPinch;
            MissionMapEvents.OnCameraDrag += OnCameraDrag;
            MissionMapEvents.OnRequestCameraTargetType += OnRequestCameraTargetType;
            MissionMapEvents.OnPlayerClicked += OnPlayerClicked;
        }

        private void OnDisable()
        {
            MissionMapEvents.OnMapPinch -= OnMapPinch;
            MissionMapEvents.OnCameraDrag -= OnCameraDrag;
            MissionMapEvents.OnRequestCameraTargetType -= OnRequestCameraTargetType;
            MissionMapEvents.OnPlayerClicked -= OnPlayerClicked;
        }

        /// <summary>
        /// Fingers spreading apart make the current distance larger than the previous one, so the
        /// difference is negative and the FOV drops (zoom in). For example, a 0.01 viewport gain in
        /// distance lowers fovTarget by 4 degrees, clamped to 50 to 90.
        /// </summary>
        private void OnMapPinch(Touch touchOne, Touch touchTwo)
        {
            // Find the position in the previous frame of each touch.
            Vector2 tOnePos = cam.ScreenToViewportPoint(touchOne.position);
            Vector2 tTwoPos = cam.ScreenToViewportPoint(touchTwo.position);
            Vector2 tOnePrevPos = cam.ScreenToViewportPoint(touchOne.deltaPosition);
            Vector2 tTwoPrevPos = cam.ScreenToViewportPoint(touchTwo.deltaPosition);
            Vector2 touchOnePrevPos = tOnePos - tOnePrevPos,
                touchTwoPrevPos = tTwoPos - tTwoPrevPos;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchOnePrevPos - touchTwoPrevPos).magnitude;
            float touchDeltaMag = (tOnePos - tTwoPos).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Set target FOV
            fovTarget = Mathf.Clamp(fovTarget + deltaMagnitudeDiff * FOV_MULTIPLIER, FOV_MIN, FOV_MAX);
        }

        private void Start()
        {
            _transform = transform;
            cam = GetComponent<Camera>();
            fovTarget = cam.fieldOfView = FOV_START;
            // Maps FOV 50 to 0 and 90 to 1 (40 is FOV_MAX minus FOV_MIN). The start FOV of 80
            // gives 0.75, so the offset begins three quarters of the way from MinOffset to
            // MaxOffset.
            float lerp = Mathf.Clamp01((cam.fieldOfView - FOV_MIN) / 40f);
            lerpedOffset = Vector3.Lerp(MinOffset, MaxOffset, lerp);
            _transform.position = new Vector3(Target.position.x + lerpedOffset.x, _transform.position.y, Target.position.z + lerpedOffset.z);

            targetPos = _transform.position;
        }

        private void Update()
        {
            // Unscaled time keeps zoom and movement running whatever Time.timeScale is set to.
            scaledDeltaTime = Time.unscaledDeltaTime;

            // Update Zoom
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovTarget, scaledDeltaTime * zoomLerpMultiplier);
            // CameraZoom is raised only when the fraction changes. For example, an FOV of 70 gives
            // 0.5.
            float perc1 = Mathf.Clamp01((cam.fieldOfView - FOV_MIN) / 40f);
            if (curZoom != perc1)
            {
                curZoom = perc1;
                lerpedOffset = Vector3.Lerp(MinOffset, MaxOffset, curZoom);
                MissionMapEvents.CameraZoom(curZoom);
            }

            // Update camera position
            if (CameraTarget == CameraTarget.Player)
            {
                dragFactor = Vector3.zero;
                curPosX = _transform.position.x;
                curPosZ = _transform.position.z;
                float baseY = targetPos.y;
                targetPos = Vector3.Lerp(targetPos, _transform.position, DecaySpeed * scaledDeltaTime);
                targetPos.y = baseY;
                // Dead zone: targetPos moves only when the camera drifts past CameraLimits from
                // the target plus offset. For example, with the target at x 100, offset 0, limit
                // 20 and the camera at 130, dirX is 30, so targetPos.x snaps to 120.
                if (Mathf.Abs(dirX = curPosX - (Target.position.x + lerpedOffset.x)) > CameraLimits.x)
                {
                    targetPos.x = Target.position.x + lerpedOffset.x + CameraLimits.x * Mathf.Sign(dirX);
                }
                if (Mathf.Abs(dirZ = curPosZ - (Target.position.z + lerpedOffset.z)) > CameraLimits.z)
                {
                    targetPos.z = Target.position.z + lerpedOffset.z + CameraLimits.z * Mathf.Sign(dirZ);
                }
            }
            else
            {
                // In Free mode dragFactor acts as a velocity in world units per second, and it
                // eases toward zero at DragDecaySpeed, giving a coasting stop after a drag.
                targetPos += dragFactor * scaledDeltaTime;
                dragFactor = Vector3.Lerp(dragFactor, Vector3.zero, DragDecaySpeed * scaledDeltaTime);
            }
            _transform.position = targetPos;

            // Map limits grow or shrink with zoom and are centred on the current offset, so the
            // clamp follows the same zoom blend as the camera offset.
            mapLimits.x = Mathf.Lerp(MapLimitsMin.x, MapLimitsMax.x, curZoom);
            mapLimits.z = Mathf.Lerp(MapLimitsMin.z, MapLimitsMax.z, curZoom);
            // Height is targetPos.y plus ExtraY. Because the position is rebuilt from targetPos
            // every frame, ExtraY does not accumulate.
            _transform.position = new Vector3(
                                              Mathf.Clamp(_transform.position.x, -mapLimits.x + lerpedOffset.x, mapLimits.x + lerpedOffset.x),
                                              _transform.position.y + ExtraY,
                                              Mathf.Clamp(_transform.position.z, -mapLimits.z + lerpedOffset.z, mapLimits.z + lerpedOffset.z)
                                             );

            // targetPos is clamped too, so drag momentum cannot carry the next frame's position
            // past the limits.
            targetPos = new Vector3(
                                    Mathf.Clamp(targetPos.x, -mapLimits.x + lerpedOffset.x, mapLimits.x + lerpedOffset.x),
                                    targetPos.y,
                                    Mathf.Clamp(targetPos.z, -mapLimits.z + lerpedOffset.z, mapLimits.z + lerpedOffset.z)
                                   );
        }

        /// <summary>
        /// Changes the mode without raising CameraTargetChanged, unlike the drag and player-click
        /// handlers.
        /// </summary>
        private void LockCamera(CameraTarget _cameraTarget)
        {
            if (_cameraTarget != CameraTarget)
            {
                CameraTarget = _cameraTarget;
            }
        }

        private void OnCameraDrag(Vector3 dragPos, Vector3 dragDelta)
        {
            if (CameraTarget == CameraTarget.Player)
            {
                // Any drag breaks follow mode so the drag can move the camera freely.
                CameraTarget = CameraTarget.Free;
                MissionMapEvents.CameraTargetChanged(CameraTarget);
            }

            // Convert the drag delta to viewport space.
            Vector2 delta = cam.ScreenToViewportPoint(dragDelta);

            // The curve is sampled at the same 0 to 1 zoom fraction and scaled by 6, so drag speed
            // varies with zoom.
            float zoomDragModifier = DragSpeedCurve.Evaluate((cam.fieldOfView - FOV_MIN) / (FOV_MAX - FOV_MIN)) * BASE_ZOOM_DRAG_VALUE;
            // Deltas add up across drag events into dragFactor. The sign is inverted so the camera
            // moves opposite the finger, and viewport y drives world z. Each axis is capped at
            // DRAG_MAX times the zoom modifier.
            dragFactor = new Vector3(
                                     Mathf.Clamp(dragFactor.x - delta.x * DRAGMULTIPLIER * zoomDragModifier, -DRAG_MAX * zoomDragModifier, DRAG_MAX * zoomDragModifier),
                                     0f,
                                     Mathf.Clamp(dragFactor.z - delta.y * DRAGMULTIPLIER * zoomDragModifier, -DRAG_MAX * zoomDragModifier, DRAG_MAX * zoomDragModifier)
                                    );
        }

        private CameraTarget OnRequestCameraTargetType()
        {
            return CameraTarget;
        }

        private void OnPlayerClicked()
        {
            if (CameraTarget == CameraTarget.Free)
            {
                CameraTarget = CameraTarget.Player;
                MissionMapEvents.CameraTargetChanged(CameraTarget);
            }
        }
    }
}
