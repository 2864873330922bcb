// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe and Gradient (evaluated by linear interpolation between keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) m_Keys.AddRange(keys);
            Sort();
        }

        void Sort() { m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }

        public int length { get { return m_Keys.Count; } }

        public Keyframe this[int index] { get { return m_Keys[index]; } }

        /// <summary>The value at time: clamped to the first/last key outside them, linear between keys.</summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            for (int i = 1; i < n; i++)
            {
                Keyframe b = m_Keys[i];
                if (time <= b.time)
                {
                    Keyframe a = m_Keys[i - 1];
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    // Tangents are ignored and each segment is a straight line, whereas Unity
                    // shapes it as a Hermite curve from the keys' in and out tangents. Example:
                    // keys (0, 0) and (2, 10) give 5 at time 1 here, whatever their tangents.
                    return a.value + (b.value - a.value) * t;
                }
            }
            return m_Keys[n - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Both keys keep tangents of 0, yet the result is still a straight line, because
            // Evaluate in this stub interpolates linearly; Unity instead sets the tangents to the
            // slope.
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>The colour at time in [0,1], blending the colour keys and alpha keys linearly.</summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            GradientColorKey[] ck = Sorted(colorKeys);
            if (ck.Length > 0)
            {
                if (time <= ck[0].time) c = ck[0].color;
                else if (time >= ck[ck.Length - 1].time) c = ck[ck.Length - 1].color;
                else
                    for (int i = 1; i < ck.Length; i++)
                        if (time <= ck[i].time)
                        {
                            float span = ck[i].time - ck[i - 1].time;
                            c = Color.LerpUnclamped(ck[i - 1].color, ck[i].color, span > 0f ? (time - ck[i - 1].time) / span : 1f);
                            break;
                        }
            }
            float a = 1f;
            GradientAlphaKey[] ak = (GradientAlphaKey[])(alphaKeys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(ak, (x, y) => x.time.CompareTo(y.time));
            if (ak.Length > 0)
            {
                if (time <= ak[0].time) a = ak[0].alpha;
                else if (time >= ak[ak.Length - 1].time) a = ak[ak.Length - 1].alpha;
                else
                    for (int i = 1; i < ak.Length; i++)
                        if (time <= ak[i].time)
                        {
                            float span = ak[i].time - ak[i - 1].time;
                            a = Mathf.LerpUnclamped(ak[i - 1].alpha, ak[i].alpha, span > 0f ? (time - ak[i - 1].time) / span : 1f);
                            break;
                        }
            }
            c.a = a;
            return c;
        }

        static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            GradientColorKey[] k = (GradientColorKey[])(keys ?? new GradientColorKey[0]).Clone();
            Array.Sort(k, (x, y) => x.time.CompareTo(y.time));
            return k;
        }
    }
}
