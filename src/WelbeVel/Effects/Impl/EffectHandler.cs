/*
 * Drives one IEffect, taken from an inspector-assigned GameObject, through play, pause and stop,
 * and keeps a single playing flag. Awake must find the effect first; until it does, Play, Pause
 * and Stop log an error and change nothing. CountAlive reports 1 while playing and 0 otherwise.
 */
using UnityEngine;

namespace WelbeVel.Effects.Impl
{
	public class EffectHandler : EffectHandlerBase
	{
		[SerializeField]
		private GameObject _effectGO;

		private Api.IEffect _effect;
		private bool _isPlaying = false;

		public EffectHandler()
		{

		}

		public override int ID
		{
			get
			{
				return _id;
			}
		}

		public override bool IsPlaying
		{
			get
			{
				return _isPlaying;
			}
		}

		public override int CountAlive
		{
			get
			{
				return _isPlaying ? 1 : 0;
			}
		}

		void Awake()
		{
			if (_effectGO == null)
			{
				UnityEngine.Debug.LogError("_effectGO is null, did you forgot to drag in a prefab in to inspector");

				return;
			}

			// GetComponent gives null when the object has no IEffect, and the null checks in Play,
			// Pause and Stop catch that case.
			_effect = _effectGO.GetComponent<Api.IEffect>();
		}

		public override void Instantiation(int id)
		{
			_id = id;
		}

		public override void Play()
		{
			// Without arguments the effect plays at the handler's current position and rotation.
			Play(transform.position, transform.rotation);
		}

		public override void Play(Vector3 position)
		{
			Play(position, transform.rotation);
		}

		public override void Play(Vector3 position, Quaternion rotation)
		{
			if (_effect == null)
			{
				UnityEngine.Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");

				return;
			}

			_effect.Play();

			// The handler's own transform is moved, so the effect follows it only if it sits under
			// this transform.
			transform.position = position;
			transform.rotation = rotation;

			_isPlaying = true;
		}

		public override void Pause()
		{
			if (_effect == null)
			{
				UnityEngine.Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");

				return;
			}

			_effect.Pause();
			_isPlaying = false;
		}

		public override void Stop()
		{
			if (_effect == null)
			{
				UnityEngine.Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");

				return;
			}

			_effect.Stop();
			_isPlaying = false;
		}
	}
}
