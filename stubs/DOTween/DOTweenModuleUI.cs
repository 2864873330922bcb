// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): Image, CanvasGroup and RectTransform shortcut tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>Tweens Image.fillAmount to endValue clamped to 0..1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Mathf.Clamp01(endValue);
            float start = 0f;
            return new Tweener(duration, () => start = target.fillAmount, t => target.fillAmount = start + (endValue - start) * t, target);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, () => start = target.color.a, t =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * t;
                target.color = c;
            }, target);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color start = Color.white;
            return new Tweener(duration, () => start = target.color, t => target.color = ShortcutExtensions.Lerp(start, endValue, t), target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, () => start = target.alpha, t => target.alpha = start + (endValue - start) * t, target);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(duration, () => start = target.anchoredPosition3D, t =>
            {
                Vector3 v = ShortcutExtensions.Lerp(start, endValue, t);
                target.anchoredPosition3D = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
            }, target);
        }
    }
}
