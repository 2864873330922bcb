/*
 * Keeps effect handlers in a dictionary keyed by integer id and forwards play, pause, stop and
 * state queries to them by id or across all of them. One of the Instantiation overloads must run
 * first; until the dictionary exists, guarded calls return without effect and only log when
 * debugging is on. Unknown ids and duplicate adds are refused the same way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Effects.Impl
{
	public class EffectHandlerCollection : MonoBehaviour
	{
		/// <summary>
		/// The no-argument Instantiation turns debug logging on.
		/// </summary>
		public const bool DefaultDebugState = true;

		protected bool _isDebugging;
		/// <summary>
		/// Stays null until Instantiation runs; CheckState treats that null as not ready.
		/// </summary>
		protected Dictionary<int, Api.IEffectHandler> _effectHandlers;

		public EffectHandlerCollection()
		{

		}

		public virtual int Count
		{
			get
			{
				return _effectHandlers == null ? 0 : _effectHandlers.Count;
			}
		}

		public void Instantiation()
		{
			Instantiation(DefaultDebugState);
		}

		public void Instantiation(bool debugState)
		{
			// Calling Instantiation again drops every registered handler and starts with an empty
			// dictionary.
			if (_effectHandlers != null)
			{
				Clear();
			}

			_effectHandlers = new Dictionary<int, Api.IEffectHandler>();
			SetDebug(debugState);
		}

		public void Add(int id, Api.IEffectHandler effectHandler)
		{
			if (!CheckState())
				return;

			// On a duplicate id the existing handler stays and the new one is discarded.
			if (_effectHandlers.ContainsKey(id))
			{
				DebugLog("The provided id is already known, please use a different id");

				return;
			}

			_effectHandlers.Add(id, effectHandler);
		}

		public void Remove(int id)
		{
			// CheckID runs CheckState itself, so an uninitialised collection returns here.
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers.Remove(id);
		}

		public void Clear()
		{
			if (!CheckState())
				return;

			_effectHandlers.Clear();
		}

		public bool IsPlaying(int id)
		{
			if (!CheckID(id))
				return false;

			if (!CheckState())
				return false;

			return _effectHandlers[id].IsPlaying;
		}

		public void Play(int id)
		{
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers[id].Play();
		}

		public void Play(int id, Vector3 position)
		{
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers[id].Play(position);
		}

		public void Play(int id, Vector3 position, Quaternion rotation)
		{
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers[id].Play(position, rotation);
		}

		public void Pause(int id)
		{
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers[id].Pause();
		}

		public void Stop(int id)
		{
			if (!CheckID(id))
				return;

			if (!CheckState())
				return;

			_effectHandlers[id].Stop();
		}

		public void PlayAll()
		{
			if (!CheckState())
				return;

			// Play(id) checks each key again; these keys always pass because they come from the
			// dictionary itself.
			foreach (KeyValuePair<int, Api.IEffectHandler> kvp in _effectHandlers)
			{
				Play(kvp.Key);
			}
		}

		public void PauseAll()
		{
			if (!CheckState())
				return;

			foreach (KeyValuePair<int, Api.IEffectHandler> kvp in _effectHandlers)
			{
				Pause(kvp.Key);
			}
		}

		public void StopAll()
		{
			if (!CheckState())
				return;

			foreach (KeyValuePair<int, Api.IEffectHandler> kvp in _effectHandlers)
			{
				Stop(kvp.Key);
			}
		}

		public int CountAlive(int id)
		{
			// No checks here: an unknown id throws KeyNotFoundException, and calling before
			// Instantiation throws NullReferenceException.
			return _effectHandlers[id].CountAlive;
		}

		/// <summary>
		/// Enabled this if you want to debug the system.
		/// </summary>
		/// <param name="debugState"> Enabled or disabled debug messages</param>
		public void SetDebug(bool debugState)
		{
			_isDebugging = debugState;
		}

		protected void DebugLog(string message)
		{
			if (_isDebugging)
			{
				// Wraps the component and message in rich-text color and bold tags for the Unity
				// console.
				Debug.Log(string.Format("<color=orange>{0}</color> - <b>{1}</b>",
										this,
										message
										));
			}
		}

		protected bool CheckID(int id)
		{
			if (!CheckState())
				return false;

			if (!_effectHandlers.ContainsKey(id))
			{
				DebugLog("The provided id is not known, are you sure this id is added?");

				return false;
			}

			return true;
		}

		protected bool CheckState()
		{
			if (_effectHandlers == null)
			{
				DebugLog("EffectHandler dictionary is null, did you called any Instantiation method?");

				return false;
			}

			return true;
		}
	}
}
