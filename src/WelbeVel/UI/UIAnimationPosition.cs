using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Bobs a UI element back and forth along Offset while enabled; disabling puts it back where
    /// it started. Runs on unscaled time, so it also moves while the game is paused.
    /// </summary>
    public class UIAnimationPosition : MonoBehaviour
    {
        public Vector3 Offset = new Vector3(0f, 10f, 0f);
        /// <summary>
        /// Seconds for one full swing there and back.
        /// </summary>
        public float Duration = 1f;

        protected Vector3 _startPosition;
        protected float _startTime;

        protected virtual void OnEnable()
        {
            _startPosition = transform.localPosition;
            _startTime = Time.unscaledTime;
        }

        protected virtual void Update()
        {
            if (Duration <= 0f)
                return;

            float phase = (Time.unscaledTime - _startTime) / Duration * 2f * Mathf.PI;
            transform.localPosition = _startPosition + Offset * Mathf.Sin(phase);
        }

        protected virtual void OnDisable()
        {
            transform.localPosition = _startPosition;
        }
    }
}
