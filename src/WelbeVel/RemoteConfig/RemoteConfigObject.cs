/*
 * Asks RemoteConfig once whether Key is enabled and caches the answer and value, so later
 * OnValidate calls reply from the cache.
 */
using System;
using UnityEngine;

namespace WelbeVel.RemoteConfig
{
	[Serializable]
	public class RemoteConfigObject
	{
		[RemoteConfigKey]
		public string Key;

		object configValue;
		/// <summary>
		/// -1 means not checked yet, 0 means checked but not enabled, and 1 means enabled.
		/// </summary>
		int disabled = -1;

		public object ConfigValue
		{
			get
			{
				return configValue;
			}
		}

		public bool IsActive
		{
			get
			{
				return disabled > 0;
			}
		}

		public bool DidCheck
		{
			get
			{
				return disabled != -1;
			}
		}

		public virtual void OnValidate(Action<object> callback = null, Action disabledCallback = null)
		{
			if (disabled == -1)
			{
				// unknown state, do remote config request

				disabled = 0;

				RemoteConfig.CheckKeyEnabled(Key, (object value) =>
				{
					disabled = 1;
					configValue = value;

					if (callback != null)
						callback.Invoke(value);

					Validated();
				});

				// The disabled callback fires only when CheckKeyEnabled has not already called
				// back during the call above.
				if (disabled == 0 && disabledCallback != null)
					disabledCallback.Invoke();
			}
			else
			{
				if (disabled == 1)
				{
					// api enabled the connection, do stuff directly

					if (callback != null)
						callback(configValue);
				}
				else if (disabledCallback != null)
					disabledCallback();
			}
		}

		/// <summary>
		/// Subclass hook that runs after the key is confirmed enabled.
		/// </summary>
		protected virtual void Validated()
		{

		}
	}
}
