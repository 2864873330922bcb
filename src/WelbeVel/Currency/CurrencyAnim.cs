/*
 * Flies an object along a randomized cubic curve with a DOTween tween. Play kills any running
 * tween, puts the object at the start and picks two random control offsets. It then tweens a value
 * from 0 to 1 over Duration, and UpdatePos moves the transform along the curve with it. On start
 * the tween plays a random clip and activates the object, and on completion it deactivates it;
 * disabling the object kills the tween. OnDrawGizmos draws the running curve or a preview curve.
 */
using System;
using DG.Tweening;
using UnityEngine;
using WelbeVel.Audio;

namespace WelbeVel.Currency
{
	public class CurrencyAnim : MonoBehaviour
    {
		/// <summary>
		/// EndPos is read only by the parameterless context-menu Play, which flies from the current
		/// position to it.
		/// </summary>
		[Header("Debug only")]
		[SerializeField]
		protected Transform EndPos;

        public float Duration = 1f;
        public Ease Ease;
        public AudioClip[] AudioClip;

		protected Vector3 _endPos;
		protected Vector3 _startPos;

		/// <summary>
		/// Control-point offsets, added to the start and end points. Play sets them, and UpdatePos
		/// and OnDrawGizmos read them.
		/// </summary>
		protected Vector3 _offset1;
		protected Vector3 _offset2;

		public Tween Tween { get; protected set; }

        public virtual Tween Play(Vector3 startPos, Vector3 endPos, bool invertOffsets = false)
        {
            // Killing the old tween first keeps two tweens from writing the position at the same
            // time.
            if (Tween != null)
                Tween.Kill();
            
            _startPos = startPos;
            _endPos = endPos;
            transform.position = startPos;

            float dist = Vector3.Distance(startPos, _endPos);

            // Vector3.Normalize gives zero for a zero vector. So when start equals end, both
            // offsets are zero and the curve collapses to a point.
            Vector3 forwardVector = Vector3.Normalize(_endPos - _startPos);
            float dotProduct = Vector3.Dot(forwardVector, Vector3.up);
            // Lerp clamps its t to 0..1, so any level or downward path uses the cross with
            // Vector3.forward. Upward paths blend toward the cross with -Vector3.forward.
            Vector3 horzVector = Vector3.Lerp(Vector3.Cross(forwardVector, Vector3.forward), Vector3.Cross(forwardVector, -Vector3.forward), dotProduct);

            // invertOffsets swaps which control point bends sideways. For dist 30, the sideways
            // offset is drawn between horzVector × 6 and horzVector × 10, and the other between
            // zero and forwardVector × 3.
            if (invertOffsets)
            {
                _offset2 = Math3D.RandomVector(horzVector * (dist / 5), horzVector * dist / 3);
                _offset1 = Math3D.RandomVector(Vector3.zero, forwardVector * (dist / 10));
            }
            else
            {
                _offset1 = Math3D.RandomVector(horzVector * (dist / 5), horzVector * dist / 3);
                _offset2 = Math3D.RandomVector(Vector3.zero, forwardVector * (dist / 10));
            }

            // SetUpdate(true) runs the tween on unscaled time, so it still plays while
            // Time.timeScale is 0.
            Tween = DOVirtual.Float(0, 1f, Duration, UpdatePos).OnStart(OnStart).SetEase(Ease).SetUpdate(true).OnComplete(OnComplete);

            return Tween;
        }

		[ContextMenu("Play")]
		protected virtual Tween Play()
        {
            return Play(transform.position, EndPos.position);
        }

        protected virtual void OnStart()
        {
            // The object is activated only when the tween starts, not when Play is called.
            AudioManager.Instance.PlayRandomOneShot(AudioClip, 1f, SoundType.UI);
            
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);
        }

        protected virtual void OnComplete()
        {
            if(gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        public virtual bool IsPlaying()
        {
            if (Tween == null)
                return false;

            return Tween.IsPlaying();
        }

        protected virtual void OnDisable()
        {
            if (Tween != null)
                Tween.Kill();
            
            gameObject.SetActive(false);
        }

        protected virtual void UpdatePos(float value)
        {
            // The tween's eased value, from 0 to 1, picks the point between the start, the two
            // offset control points and the end.
            transform.position = Math3D.CubicInterpolate(_startPos, _startPos + _offset1, _endPos + _offset2, _endPos, value);
        }

        protected virtual void OnDrawGizmos()
        {
            if (Tween != null && Tween.IsPlaying())
            {
                Vector3 prev = _startPos;
                // Forty segments approximate the curve. Debug.DrawLine lines last one frame, so
                // the curve is redrawn on every gizmo pass.
                for (int i = 0; i < 40; i++)
                {
                    float t = i / 40f;
                    Vector3 p = Math3D.CubicInterpolate(_startPos, _startPos + _offset1, _endPos + _offset2, _endPos, t);
                    Debug.DrawLine(prev, p, Color.green);
                    prev = p;
                }
            }
            else
            {
                // With no tween playing, the preview uses fixed offsets instead of random ones.
                // The start point bends sideways by half the distance and the end point by a
                // quarter, and the blue ray shows that sideways direction.
                Vector3 prev = transform.position;
                
                float dist = Vector3.Distance(transform.position, _endPos) / 2f;
                Vector3 forwardVector = Vector3.Normalize(_endPos - transform.position);
                float dotProduct = Vector3.Dot(forwardVector, Vector3.up);
                forwardVector = Vector3.Lerp(Vector3.Cross(forwardVector, Vector3.forward), Vector3.Cross(forwardVector, -Vector3.forward), dotProduct);

                Debug.DrawRay(transform.position, forwardVector * 100f, Color.blue);
                for (int i = 0; i < 40; i++)
                {
                    float t = i / 40f;
                    Vector3 p = Math3D.CubicInterpolate(transform.position, transform.position + forwardVector * dist, _endPos + forwardVector * (dist / 2), _endPos, t);
                    Debug.DrawLine(prev, p, Color.red);
                    prev = p;
                }
            }
        }
    }
}
