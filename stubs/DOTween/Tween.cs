// Stand-in for DOTween's DG.Tweening.Tween/Tweener (Demigiant): a tween's timeline (delay, loops, ease, callbacks) advanced by the engine loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// This stub offers only Restart and Yoyo, while DOTween's LoopType also has Incremental, so an
    /// incremental loop cannot be set here.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    /// <summary>
    /// A running animation: waits its delay, then plays duration seconds per loop, hands the eased
    /// progress to its value, and raises OnStart/OnUpdate/OnComplete.
    /// </summary>
    public abstract class Tween
    {
        const float Epsilon = 0.00001f;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurve customEase;
        internal bool isIndependentUpdate;
        internal bool autoKill = DOTween.defaultAutoKill;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        /// <summary>Internal completion hook (DOVirtual.DelayedCall), kept apart from OnComplete.</summary>
        internal TweenCallback onStepComplete;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isBackwards;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsedDelay;
        internal float position;

        /// <summary>The object animated; once destroyed the tween is killed (DOTween's safe mode).</summary>
        internal UnityEngine.Object target;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Captures start values the first time the tween plays.</summary>
        internal abstract void Startup();

        /// <summary>Applies the eased progress (0 = start, 1 = end; may overshoot).</summary>
        internal abstract void Apply(float easedValue);

        internal bool TargetDestroyed
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        internal void DoUpdate(float dt)
        {
            if (!active || !isPlaying)
            {
                return;
            }
            if (TargetDestroyed)
            {
                DoKill(false);
                return;
            }
            if (isBackwards)
            {
                position -= dt;
                if (position <= Epsilon)
                {
                    position = 0f;
                    GotoPosition();
                    isPlaying = false;
                    return;
                }
                GotoPosition();
                Invoke(onUpdate);
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            EnsureStarted();
            if (!active)
            {
                return;
            }
            position += dt;
            bool completes = loops >= 0 && position >= FullDuration - Epsilon;
            if (completes)
            {
                position = FullDuration;
            }
            GotoPosition();
            Invoke(onUpdate);
            if (completes && active)
            {
                Finish();
            }
        }

        void EnsureStarted()
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Invoke(onStart);
            }
        }

        /// <summary>Applies the value at the current position, honouring loops, Yoyo and the ease.</summary>
        void GotoPosition()
        {
            if (!startupDone)
            {
                return;
            }
            float t;
            if (duration <= 0f)
            {
                t = 1f;
            }
            else
            {
                int loop = (int)(position / duration);
                float inLoop = position - loop * duration;
                if (loop > 0 && inLoop <= Epsilon && position >= FullDuration - Epsilon)
                {
                    loop--;
                    inLoop = duration;
                }
                if (loopType == LoopType.Yoyo && loop % 2 == 1)
                {
                    inLoop = duration - inLoop;
                }
                t = Mathf.Clamp01(inLoop / duration);
            }
            Apply(EaseManager.Evaluate(this, t));
        }

        void Finish()
        {
            isComplete = true;
            isPlaying = false;
            Invoke(onStepComplete);
            Invoke(onComplete);
            if (autoKill && active)
            {
                DoKill(false);
            }
        }

        static void Invoke(TweenCallback callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                DoComplete();
                if (!active)
                {
                    return;
                }
            }
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }

        /// <summary>Sends the tween to its end and completes it; no effect on infinite loops.</summary>
        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            elapsedDelay = delay;
            isBackwards = false;
            EnsureStarted();
            if (!active)
            {
                return;
            }
            position = FullDuration;
            GotoPosition();
            Invoke(onUpdate);
            if (active)
            {
                Finish();
            }
        }

        /// <summary>Back to the start (delay included) and paused.</summary>
        internal void DoRewind()
        {
            if (!active)
            {
                return;
            }
            position = 0f;
            elapsedDelay = 0f;
            isComplete = false;
            isPlaying = false;
            isBackwards = false;
            playedOnce = false;
            GotoPosition();
        }

        internal void DoRestart()
        {
            if (!active)
            {
                return;
            }
            DoRewind();
            isPlaying = true;
        }

        internal void DoPlay()
        {
            if (active && !isComplete && !(isBackwards && position <= 0f))
            {
                isPlaying = true;
            }
        }

        internal void DoPause()
        {
            isPlaying = false;
        }

        internal void DoPlayForward()
        {
            isBackwards = false;
            DoPlay();
        }

        internal void DoPlayBackwards()
        {
            if (!active)
            {
                return;
            }
            isBackwards = true;
            if (position > 0f)
            {
                isComplete = false;
                isPlaying = true;
            }
        }
    }

    /// <summary>
    /// A tween that drives one value: the start is captured at startup and each update hands the
    /// eased progress to the setter.
    /// </summary>
    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(float duration, Action startup, Action<float> apply, UnityEngine.Object target)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
            this.target = target;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            if (startup != null)
            {
                startup();
            }
        }

        internal override void Apply(float easedValue)
        {
            if (apply != null)
            {
                apply(easedValue);
            }
        }
    }
}
