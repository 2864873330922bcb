// Stand-in for DOTween's DG.Tweening.DOTween and DOVirtual static entry points.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Ease given to new tweens (DOTween's default is OutQuad).</summary>
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        /// <summary>Nothing to set up: tweens hook into the engine loop on first use.</summary>
        public static void Init()
        {
        }

        /// <summary>Kills every live tween (completing it first if asked) and returns how many.</summary>
        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillAll(complete);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after delay seconds; unscaled time unless ignoreTimeScale is false (as DOTween).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = new Tweener(delay, null, null, null);
            t.onStepComplete = callback;
            t.isIndependentUpdate = ignoreTimeScale;
            t.easeType = Ease.Linear;
            return t;
        }

        /// <summary>Tweens a virtual float from from to to, handing each eased value to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(duration, null, t =>
            {
                if (onVirtualUpdate != null)
                {
                    onVirtualUpdate(from + (to - from) * t);
                }
            }, null);
        }
    }
}
