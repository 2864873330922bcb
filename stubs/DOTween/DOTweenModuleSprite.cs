// Stand-in for DOTween's Sprite module (DG.Tweening.DOTweenModuleSprite): SpriteRenderer fade.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, () => start = target.color.a, t =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * t;
                target.color = c;
            }, target);
        }
    }
}
