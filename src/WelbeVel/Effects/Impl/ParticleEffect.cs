using UnityEngine;

namespace WelbeVel.Effects.Impl
{
	/// <summary>
	/// The IEffect that EffectHandler finds on its effect object: the particle system there, with
	/// the systems below it.
	/// </summary>
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleEffect : MonoBehaviour, Api.IEffect
	{
		private ParticleSystem _particleSystem;

		public GameObject GameObject
		{
			get
			{
				return gameObject;
			}
		}

		public Transform Transform
		{
			get
			{
				return transform;
			}
		}

		public bool IsAlive
		{
			get
			{
				return Particles.IsAlive();
			}
		}

		private ParticleSystem Particles
		{
			get
			{
				if (_particleSystem == null)
				{
					_particleSystem = GetComponent<ParticleSystem>();
				}

				return _particleSystem;
			}
		}

		public void Play()
		{
			Particles.Play();
		}

		public void Pause()
		{
			Particles.Pause();
		}

		public void Stop()
		{
			Particles.Stop();
		}
	}
}
