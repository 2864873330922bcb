using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.ShaderFx
{
    /// <summary>
    /// Drives the wave shader on this object's UI Graphic (or Renderer): the background colour,
    /// the alpha of the waves and their scale. The material is copied first, so other objects
    /// using it are not changed. Tweens run in real time, like the daily wheel they go with.
    /// </summary>
    public class WaveFx : MonoBehaviour
    {
        private const string BackgroundProperty = "_BackgroundColor";
        private const string WaveAlphaProperty = "_WaveAlpha";
        private const string WaveScaleProperty = "_WaveScale";
        private const string ShaderName = "WelbeVel/WaveFx";

        public Color DefaultBackground = new Color(0f, 0f, 0f, 0.5f);

        private Material _material;
        private float _defaultWaveAlpha;
        private float _defaultWaveScale;
        private float _targetBackgroundAlpha;
        private float _fadeSpeed;
        private Tween _alphaTween;
        private Tween _scaleTween;

        private Material Material
        {
            get
            {
                if (_material == null)
                {
                    SetUpMaterial();
                }
                return _material;
            }
        }

        void Awake()
        {
            SetUpMaterial();
        }

        void OnDestroy()
        {
            _alphaTween.Kill();
            _scaleTween.Kill();
        }

        void Update()
        {
            Color background = Material.GetColor(BackgroundProperty);
            if (background.a == _targetBackgroundAlpha)
            {
                return;
            }

            background.a = Mathf.MoveTowards(background.a, _targetBackgroundAlpha, _fadeSpeed * Time.unscaledDeltaTime);
            Material.SetColor(BackgroundProperty, background);
        }

        /// <summary>
        /// Moves the background alpha to alpha at speed per second.
        /// </summary>
        public void Fade(float alpha, float speed)
        {
            _targetBackgroundAlpha = Mathf.Clamp01(alpha);
            _fadeSpeed = Mathf.Abs(speed);
        }

        /// <summary>
        /// Tweens the alpha of the waves to alpha in duration seconds.
        /// </summary>
        public Tween FadeAlpha(float alpha, float duration)
        {
            _alphaTween.Kill();
            Material material = Material;
            _alphaTween = DOVirtual.Float(material.GetFloat(WaveAlphaProperty), alpha, duration,
                value => material.SetFloat(WaveAlphaProperty, value)).SetUpdate(true);
            return _alphaTween;
        }

        /// <summary>
        /// Tweens the scale of the waves to scale in duration seconds.
        /// </summary>
        public void TweenScale(float scale, float duration)
        {
            _scaleTween.Kill();
            Material material = Material;
            _scaleTween = DOVirtual.Float(material.GetFloat(WaveScaleProperty), scale, duration,
                value => material.SetFloat(WaveScaleProperty, value)).SetUpdate(true);
        }

        /// <summary>
        /// Stops the tweens and puts back the values the effect started with.
        /// </summary>
        public void Reset()
        {
            _alphaTween.Kill();
            _scaleTween.Kill();
            _alphaTween = null;
            _scaleTween = null;

            Material.SetColor(BackgroundProperty, DefaultBackground);
            Material.SetFloat(WaveAlphaProperty, _defaultWaveAlpha);
            Material.SetFloat(WaveScaleProperty, _defaultWaveScale);
            _targetBackgroundAlpha = DefaultBackground.a;
        }

        private void SetUpMaterial()
        {
            if (_material != null)
            {
                return;
            }

            Graphic graphic = GetComponent<Graphic>();
            Renderer meshRenderer = GetComponent<Renderer>();
            if (graphic != null && graphic.material != null)
            {
                _material = new Material(graphic.material);
                graphic.material = _material;
            }
            else if (meshRenderer != null && meshRenderer.sharedMaterial != null)
            {
                _material = meshRenderer.material;
            }
            else
            {
                _material = new Material(Shader.Find(ShaderName));
                if (graphic != null)
                {
                    graphic.material = _material;
                }
            }

            _defaultWaveAlpha = _material.HasProperty(WaveAlphaProperty) ? _material.GetFloat(WaveAlphaProperty) : 0f;
            _defaultWaveScale = _material.HasProperty(WaveScaleProperty) ? _material.GetFloat(WaveScaleProperty) : 0f;
            _material.SetColor(BackgroundProperty, DefaultBackground);
            _material.SetFloat(WaveAlphaProperty, _defaultWaveAlpha);
            _material.SetFloat(WaveScaleProperty, _defaultWaveScale);
            _targetBackgroundAlpha = DefaultBackground.a;
        }
    }
}
