/*
 * Shows health and crew bars for a ship HUD, tweening each fill over half a second. Health at or
 * below a quarter starts an endless red pulse on the bar, and rising above it restores the colour
 * captured in Awake. The crew label is rebuilt from the last values whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace WelbeVel.UI
{
    public class Status : MonoBehaviour
    {
        [Header("Stats")]
        public Image HealthBar;
        public Image CrewBar;
        public Text CrewText;
        public Text Level;

        private Tween dangerTween;
        private Color startColor;
        private float currentCrew;
        private int maxCrew;

        protected virtual void Awake()
        {
            startColor = HealthBar.color;
            // Subscribed in Awake and removed in OnDestroy, so language changes are handled while
            // the object is disabled too.
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged() {
            CrewChanged(currentCrew, maxCrew);
        }

        protected virtual void OnEnable()
        {

        }

        protected virtual void OnDisable()
        {
            
        }

        protected virtual void HealthChanged(float value)
        {
            if (HealthBar != null)
                HealthBar.DOFillAmount(value, 0.5f);

            // The threshold is tested against the new value, which the bar reaches over half a
            // second.
            if (value > 0.25f && HealthBar.color != startColor)
            {
                HealthBar.color = startColor;
            }

            if (value <= 0.25f)
            {
                // A pulse is started only if none is running, so repeated low values do not stack
                // tweens.
                if (dangerTween == null || !dangerTween.IsPlaying())
                    dangerTween = HealthBar.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            else if (dangerTween != null)
                dangerTween.Kill();
        }

        protected void ResetDangerTween()
        {
            if (dangerTween != null)
                dangerTween.Kill();
            
            if (HealthBar.color != startColor)
                HealthBar.color = startColor;
        }

        protected virtual void CrewChanged(float value, int max)
        {
            // Stored for OnLanguageChanged. value is a fraction of max: 0.5 with max 40 shows
            // 20/40 after the localized crew label.
            currentCrew = value;
            maxCrew = max;
            
            if (CrewBar != null)
                CrewBar.DOFillAmount(value, 0.5f);

            if (CrewText != null)
                CrewText.text = I2.Loc.ScriptLocalization.Get("Header/Crew") + ": " + Mathf.RoundToInt(value * max) + "/" + max;
        }
    }
}
