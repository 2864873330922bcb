// Stand-in for DOTween Pro's DG.Tweening.DOTweenAnimation: a component that builds and plays one configured tween on its own GameObject.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween Pro's animation type list also has Text, punch and shake kinds (PunchPosition,
    /// ShakeScale and the like), which this stub does not offer; only these eight kinds can be
    /// built here.
    /// </summary>
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Rotate,
        LocalRotate,
        Scale,
        Color,
        Fade
    }

    /// <summary>
    /// The tween is made in Awake from the Inspector fields (animationType, end values, duration,
    /// delay, ease, loops) on this GameObject's Transform, or for Color/Fade on its Image,
    /// SpriteRenderer or CanvasGroup; it plays at once when autoPlay is set.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.None;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool isIndependentUpdate;
        public bool autoKill = true;
        public bool autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        public UnityEvent onStart;
        public UnityEvent onComplete;

        public Tween tween;

        protected virtual void Awake()
        {
            CreateTween();
        }

        protected virtual void OnDestroy()
        {
            if (tween != null)
            {
                tween.DoKill(false);
            }
            tween = null;
        }

        public void CreateTween()
        {
            Tweener t = Build();
            if (t == null)
            {
                return;
            }
            t.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetUpdate(isIndependentUpdate).SetAutoKill(autoKill);
            t.OnStart(() =>
            {
                if (onStart != null) onStart.Invoke();
            });
            t.OnComplete(() =>
            {
                if (onComplete != null) onComplete.Invoke();
            });
            if (!autoPlay)
            {
                t.DoPause();
            }
            tween = t;
        }

        Tweener Build()
        {
            Transform tr = transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    return tr.DOMove(isRelative ? tr.position + endValueV3 : endValueV3, duration);
                case DOTweenAnimationType.LocalMove:
                    return tr.DOLocalMove(isRelative ? tr.localPosition + endValueV3 : endValueV3, duration);
                case DOTweenAnimationType.Rotate:
                    return tr.DORotate(isRelative ? tr.eulerAngles + endValueV3 : endValueV3, duration, RotateMode.Fast);
                case DOTweenAnimationType.LocalRotate:
                    return tr.DOLocalRotate(isRelative ? tr.localEulerAngles + endValueV3 : endValueV3, duration, RotateMode.Fast);
                case DOTweenAnimationType.Scale:
                    return tr.DOScale(isRelative ? tr.localScale + endValueV3 : endValueV3, duration);
                case DOTweenAnimationType.Color:
                {
                    Image image = GetComponent<Image>();
                    if (image != null) return image.DOColor(endValueColor, duration);
                    SpriteRenderer sprite = GetComponent<SpriteRenderer>();
                    if (sprite != null)
                    {
                        Color start = Color.white;
                        return new Tweener(duration, () => start = sprite.color, t => sprite.color = ShortcutExtensions.Lerp(start, endValueColor, t), sprite);
                    }
                    return null;
                }
                case DOTweenAnimationType.Fade:
                {
                    CanvasGroup group = GetComponent<CanvasGroup>();
                    if (group != null) return group.DOFade(endValueFloat, duration);
                    Image image = GetComponent<Image>();
                    if (image != null) return image.DOFade(endValueFloat, duration);
                    SpriteRenderer sprite = GetComponent<SpriteRenderer>();
                    if (sprite != null) return sprite.DOFade(endValueFloat, duration);
                    return null;
                }
                default:
                    return null;
            }
        }

        public void DOPlay()
        {
            if (tween != null) tween.DoPlay();
        }

        public void DOPause()
        {
            if (tween != null) tween.DoPause();
        }

        public void DOPlayForward()
        {
            if (tween != null) tween.DoPlayForward();
        }

        public void DOPlayBackwards()
        {
            if (tween != null) tween.DoPlayBackwards();
        }

        public void DORewind()
        {
            if (tween != null) tween.DoRewind();
        }

        /// <summary>Rewinds and plays again; fromHere rebuilds the tween from the current values.</summary>
        public void DORestart(bool fromHere = false)
        {
            if (tween == null || !tween.active)
            {
                return;
            }
            if (fromHere)
            {
                tween.DoKill(false);
                CreateTween();
                DOPlay();
                return;
            }
            tween.DoRestart();
        }

        public void DOComplete()
        {
            if (tween != null) tween.DoComplete();
        }
    }
}
