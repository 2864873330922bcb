// Stand-in for DOTween's internal TweenManager: keeps the live tweens and advances them once per engine frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.AfterFrame += Update;
            EngineHost.OnReset += Clear;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>Advances every live tween: scaled time, or unscaled time after SetUpdate(true).</summary>
        static void Update()
        {
            if (tweens.Count == 0)
            {
                return;
            }
            Tween[] snapshot = tweens.ToArray();
            float dt = Time.deltaTime;
            float unscaledDt = Time.unscaledDeltaTime;
            for (int i = 0; i < snapshot.Length; i++)
            {
                Tween t = snapshot[i];
                if (!t.active)
                {
                    continue;
                }
                try
                {
                    t.DoUpdate(t.isIndependentUpdate ? unscaledDt : dt);
                }
                catch (System.Exception ex)
                {
                    // As DOTween's safe mode: a failing callback is logged and the other tweens go on.
                    Debug.LogException(ex);
                }
            }
        }

        internal static int KillAll(bool complete)
        {
            Tween[] snapshot = tweens.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                snapshot[i].DoKill(complete);
            }
            return snapshot.Length;
        }

        static void Clear()
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].active = false;
                tweens[i].isPlaying = false;
            }
            tweens.Clear();
        }
    }
}
