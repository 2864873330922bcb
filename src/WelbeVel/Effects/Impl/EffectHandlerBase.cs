/*
 * Base MonoBehaviour for effect handlers: subclasses must supply ID, state, Play, Pause and Stop,
 * while the positioned Play overloads do nothing unless overridden.
 */
using UnityEngine;

namespace WelbeVel.Effects.Impl
{
	public abstract class EffectHandlerBase : MonoBehaviour, Api.IEffectHandler
	{
		protected int _id;

		public abstract int ID { get; }
		public abstract bool IsPlaying { get; }
		public abstract int CountAlive { get; }

		public abstract void Instantiation(int id);

		public abstract void Play();
		public virtual void Play(Vector3 position) { }
		public virtual void Play(Vector3 position, Quaternion rotation) { }

		public abstract void Pause();
		public abstract void Stop();
	}
}
