// Stand-in for DOTween's DG.Tweening.ShortcutExtensions: Transform and Material shortcut tweens.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        static Vector3 Snap(Vector3 v)
        {
            return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(duration, () => start = target.position, t =>
            {
                Vector3 v = Lerp(start, endValue, t);
                target.position = snapping ? Snap(v) : v;
            }, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(duration, () => start = target.localPosition, t =>
            {
                Vector3 v = Lerp(start, endValue, t);
                target.localPosition = snapping ? Snap(v) : v;
            }, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return new Tweener(duration, () => start = target.localPosition.y, t =>
            {
                float y = start + (endValue - start) * t;
                Vector3 p = target.localPosition;
                p.y = snapping ? Mathf.Round(y) : y;
                target.localPosition = p;
            }, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(duration, () => start = target.localScale, t => target.localScale = Lerp(start, endValue, t), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        /// <summary>
        /// Fast: shortest way per axis to the end angles; FastBeyond360: straight from the start angles
        /// to the end angles (full turns kept); WorldAxisAdd/LocalAxisAdd: adds endValue as a rotation
        /// about the world/local axes.
        /// </summary>
        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Vector3 startEuler = Vector3.zero;
            Vector3 change = Vector3.zero;
            Quaternion startRot = Quaternion.identity;
            return new Tweener(duration, () =>
            {
                startRot = local ? target.localRotation : target.rotation;
                startEuler = local ? target.localEulerAngles : target.eulerAngles;
                change = endValue - startEuler;
                if (mode == RotateMode.Fast)
                {
                    change = new Vector3(Wrap180(change.x), Wrap180(change.y), Wrap180(change.z));
                }
            }, t =>
            {
                Quaternion rot;
                if (mode == RotateMode.LocalAxisAdd)
                {
                    rot = startRot * Quaternion.Euler(endValue.x * t, endValue.y * t, endValue.z * t);
                }
                else if (mode == RotateMode.WorldAxisAdd)
                {
                    rot = Quaternion.Euler(endValue.x * t, endValue.y * t, endValue.z * t) * startRot;
                }
                else
                {
                    rot = Quaternion.Euler(startEuler.x + change.x * t, startEuler.y + change.y * t, startEuler.z + change.z * t);
                }
                if (local)
                {
                    target.localRotation = rot;
                }
                else
                {
                    target.rotation = rot;
                }
            }, target);
        }

        static float Wrap180(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle < -180f) angle += 360f;
            return angle;
        }

        /// <summary>Punches the scale toward start+punch and back, vibrato times, fading out; ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.zero;
            if (vibrato < 1) vibrato = 1;
            elasticity = Mathf.Clamp01(elasticity);
            Tweener tw = new Tweener(duration, () => start = target.localScale, t =>
            {
                float wave = Mathf.Sin(t * Mathf.PI * vibrato);
                if (wave < 0f) wave *= elasticity;
                float k = wave * (1f - t);
                target.localScale = new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
            }, target);
            tw.easeType = Ease.Linear;
            return tw;
        }

        /// <summary>Shakes the local position by up to strength in random directions (vibrato shakes), back to the start at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            if (vibrato < 1) vibrato = 1;
            Vector3[] points = new Vector3[vibrato + 1];
            System.Random rnd = new System.Random(unchecked(++shakeSeed * 7919));
            for (int i = 0; i < vibrato; i++)
            {
                // Each shake direction is drawn uniformly from a cube, and the randomness argument
                // is never read in this stub, whereas DOTween uses it to vary the angle of each
                // shake.
                Vector3 dir = new Vector3((float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f);
                float fade = fadeOut ? 1f - (float)i / vibrato : 1f;
                float len = Mathf.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
                points[i] = len > 0.0001f ? dir * (strength * fade / len) : Vector3.zero;
            }
            points[vibrato] = Vector3.zero;
            Tweener tw = new Tweener(duration, () => start = target.localPosition, t =>
            {
                float f = Mathf.Clamp01(t) * vibrato;
                int i = Mathf.Min((int)f, vibrato - 1);
                Vector3 from = i == 0 ? Vector3.zero : points[i - 1];
                Vector3 v = start + Lerp(from, points[i], f - i);
                if (t >= 1f) v = start;
                target.localPosition = snapping ? Snap(v) : v;
            }, target);
            tw.easeType = Ease.Linear;
            return tw;
        }

        static int shakeSeed;

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            Color start = Color.white;
            return new Tweener(duration, () => start = target.GetColor(property), t => target.SetColor(property, Lerp(start, endValue, t)), target);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float start = 0f;
            return new Tweener(duration, () => start = target.GetFloat(property), t => target.SetFloat(property, start + (endValue - start) * t), target);
        }
    }
}
