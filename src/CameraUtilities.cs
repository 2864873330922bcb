using UnityEngine;
using WelbeVel;

/// <summary>
/// Camera helpers of the scene. GetFlightCamera gives the camera that draws a reward flying to
/// the UI; it is found in the scene, or added to this object when the scene has none.
/// </summary>
public class CameraUtilities : Singleton<CameraUtilities>
{
    /// <summary>
    /// Draws flying reward objects over the UI: ObjectFlightCamera switches its Camera on for
    /// Duration seconds (real time, so it also runs while the game is paused).
    /// </summary>
    public class FlightCamera : MonoBehaviour
    {
        public Camera Camera;
        public float Duration = 1.5f;

        private float _remaining;

        public bool IsFlying
        {
            get { return _remaining > 0f; }
        }

        public void ObjectFlightCamera()
        {
            _remaining = Duration;
            if (Camera != null)
            {
                Camera.enabled = true;
            }
        }

        void Update()
        {
            if (_remaining <= 0f)
            {
                return;
            }

            _remaining -= Time.unscaledDeltaTime;
            if (_remaining <= 0f)
            {
                _remaining = 0f;
                if (Camera != null)
                {
                    Camera.enabled = false;
                }
            }
        }
    }

    [SerializeField]
    private FlightCamera flightCamera;

    public FlightCamera GetFlightCamera()
    {
        if (flightCamera == null)
        {
            flightCamera = FindObjectOfType<FlightCamera>();
        }
        if (flightCamera == null)
        {
            flightCamera = gameObject.AddComponent<FlightCamera>();
        }
        return flightCamera;
    }
}
