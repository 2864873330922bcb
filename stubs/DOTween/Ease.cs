// Stand-in for DOTween's DG.Tweening.Ease and its EaseManager: the standard (Penner) easing formulas DOTween uses.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease also has the Flash, InFlash, OutFlash and InOutFlash eases, which this stub
    /// lacks, so they can be neither chosen nor evaluated here.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    internal static class EaseManager
    {
        /// <summary>
        /// Overshoot is a constant here, so every Back and Elastic ease uses 1.70158, and the
        /// elastic period is always 0.3, or 0.45 for InOutElastic. In DOTween each tween keeps its
        /// own overshoot or amplitude and period, which SetEase can change; the values here match
        /// only a tween left at DOTween's defaults.
        /// </summary>
        const float Overshoot = 1.70158f;
        const float TwoPi = (float)(Math.PI * 2);
        const float HalfPi = (float)(Math.PI * 0.5);

        internal static float Evaluate(Tween t, float time)
        {
            if (t.customEase != null)
            {
                return t.customEase.Evaluate(time);
            }
            return Evaluate(t.easeType, time);
        }

        /// <summary>Eased value of time (0..1), DOTween's default overshoot 1.70158 and period 0.</summary>
        internal static float Evaluate(Ease ease, float time)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return time;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(time * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(time * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * time) - 1f);
                case Ease.InQuad:
                    return time * time;
                case Ease.Unset:
                case Ease.OutQuad:
                    return -time * (time - 2f);
                case Ease.InOutQuad:
                    return time < 0.5f ? 2f * time * time : -1f + (4f - 2f * time) * time;
                case Ease.InCubic:
                    return time * time * time;
                case Ease.OutCubic:
                    time -= 1f;
                    return time * time * time + 1f;
                case Ease.InOutCubic:
                    return time < 0.5f ? 4f * time * time * time : 1f - (float)Math.Pow(-2f * time + 2f, 3) / 2f;
                case Ease.InQuart:
                    return time * time * time * time;
                case Ease.OutQuart:
                    time -= 1f;
                    return -(time * time * time * time - 1f);
                case Ease.InOutQuart:
                    return time < 0.5f ? 8f * time * time * time * time : 1f - (float)Math.Pow(-2f * time + 2f, 4) / 2f;
                case Ease.InQuint:
                    return time * time * time * time * time;
                case Ease.OutQuint:
                    time -= 1f;
                    return time * time * time * time * time + 1f;
                case Ease.InOutQuint:
                    return time < 0.5f ? 16f * time * time * time * time * time : 1f - (float)Math.Pow(-2f * time + 2f, 5) / 2f;
                case Ease.InExpo:
                    return time <= 0f ? 0f : (float)Math.Pow(2, 10 * (time - 1f));
                case Ease.OutExpo:
                    return time >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * time);
                case Ease.InOutExpo:
                    if (time <= 0f) return 0f;
                    if (time >= 1f) return 1f;
                    return time < 0.5f ? (float)Math.Pow(2, 20 * time - 10) / 2f : (2f - (float)Math.Pow(2, -20 * time + 10)) / 2f;
                case Ease.InCirc:
                    return 1f - (float)Math.Sqrt(1f - time * time);
                case Ease.OutCirc:
                    time -= 1f;
                    return (float)Math.Sqrt(1f - time * time);
                case Ease.InOutCirc:
                    return time < 0.5f
                        ? (1f - (float)Math.Sqrt(1f - 4f * time * time)) / 2f
                        : ((float)Math.Sqrt(1f - (float)Math.Pow(-2f * time + 2f, 2)) + 1f) / 2f;
                case Ease.InElastic:
                    return InElastic(time);
                case Ease.OutElastic:
                    return OutElastic(time);
                case Ease.InOutElastic:
                    return InOutElastic(time);
                case Ease.InBack:
                    return time * time * ((Overshoot + 1f) * time - Overshoot);
                case Ease.OutBack:
                    time -= 1f;
                    return time * time * ((Overshoot + 1f) * time + Overshoot) + 1f;
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    time *= 2f;
                    if (time < 1f) return 0.5f * (time * time * ((s + 1f) * time - s));
                    time -= 2f;
                    return 0.5f * (time * time * ((s + 1f) * time + s) + 2f);
                }
                case Ease.InBounce:
                    return 1f - OutBounce(1f - time);
                case Ease.OutBounce:
                    return OutBounce(time);
                case Ease.InOutBounce:
                    return time < 0.5f ? (1f - OutBounce(1f - time * 2f)) * 0.5f : OutBounce(time * 2f - 1f) * 0.5f + 0.5f;
                default:
                    return time;
            }
        }

        static float ElasticShift(float period)
        {
            return period / TwoPi * (float)Math.Asin(1f / Overshoot);
        }

        static float InElastic(float time)
        {
            if (time <= 0f) return 0f;
            if (time >= 1f) return 1f;
            float period = 0.3f;
            float s = ElasticShift(period);
            time -= 1f;
            return -(Overshoot * (float)Math.Pow(2, 10 * time) * (float)Math.Sin((time - s) * TwoPi / period));
        }

        static float OutElastic(float time)
        {
            if (time <= 0f) return 0f;
            if (time >= 1f) return 1f;
            float period = 0.3f;
            float s = ElasticShift(period);
            return Overshoot * (float)Math.Pow(2, -10 * time) * (float)Math.Sin((time - s) * TwoPi / period) + 1f;
        }

        static float InOutElastic(float time)
        {
            if (time <= 0f) return 0f;
            if (time >= 1f) return 1f;
            float period = 0.3f * 1.5f;
            float s = ElasticShift(period);
            time = time * 2f - 1f;
            if (time < 0f)
            {
                return -0.5f * (Overshoot * (float)Math.Pow(2, 10 * time) * (float)Math.Sin((time - s) * TwoPi / period));
            }
            return Overshoot * (float)Math.Pow(2, -10 * time) * (float)Math.Sin((time - s) * TwoPi / period) * 0.5f + 1f;
        }

        static float OutBounce(float time)
        {
            if (time < 1f / 2.75f)
            {
                return 7.5625f * time * time;
            }
            if (time < 2f / 2.75f)
            {
                time -= 1.5f / 2.75f;
                return 7.5625f * time * time + 0.75f;
            }
            if (time < 2.5f / 2.75f)
            {
                time -= 2.25f / 2.75f;
                return 7.5625f * time * time + 0.9375f;
            }
            time -= 2.625f / 2.75f;
            return 7.5625f * time * time + 0.984375f;
        }
    }
}
