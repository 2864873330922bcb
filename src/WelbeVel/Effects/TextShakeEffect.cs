using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Effects
{
    /// <summary>
    /// Shows a text and shakes it: the text jumps around its place by up to Strength, calming down
    /// over Duration seconds of real time, and then rests where it was.
    /// </summary>
    public class TextShakeEffect : MonoBehaviour
    {
        public Text Text;
        public float Duration = 0.5f;
        public float Strength = 10f;

        private Vector3 _restPosition;
        private float _remaining;

        void Awake()
        {
            if (Text == null)
            {
                Text = GetComponentInChildren<Text>();
            }
            _restPosition = transform.localPosition;
        }

        void OnDisable()
        {
            _remaining = 0f;
            transform.localPosition = _restPosition;
        }

        void Update()
        {
            if (_remaining <= 0f)
            {
                return;
            }

            _remaining = Mathf.Max(_remaining - Time.unscaledDeltaTime, 0f);
            float strength = Duration > 0f ? Strength * (_remaining / Duration) : 0f;
            Vector2 offset = Random.insideUnitCircle * strength;
            transform.localPosition = _restPosition + new Vector3(offset.x, offset.y, 0f);
        }

        public void SetTextValue(string value)
        {
            if (Text == null)
            {
                Text = GetComponentInChildren<Text>();
            }
            if (Text != null)
            {
                Text.text = value;
            }
            else
            {
                Debug.LogWarning("TextShakeEffect: no Text to show " + value);
            }
            _remaining = Duration;
        }
    }
}
