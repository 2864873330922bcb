/*
 * Keeps integer feature flags from Firebase Remote Config and tells callers whether each flag is
 * on. At Start, values saved in secure player prefs (or built-in defaults) become Firebase's
 * defaults, and flag handlers are built from them at once. A fetch then runs, and on success the
 * fetched values are activated, saved back and the handlers rebuilt. CheckKeyEnabled queues
 * callbacks per key until initialization and replays them, so a callback can run more than once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.RemoteConfig
{
	public class RemoteConfig : Singleton<RemoteConfig>
	{
		/// <summary>
		/// OnFetched walks only this array, so a key missing here never gets a handler.
		/// </summary>
		public static string[] Keys = new string[] {    "houseads",
														"Old_fullscreen_offers_active",
														"interstitial_ads_enabled",
														"fullscreen_offer_cooldown",
														"halloween_enabled",
														"blackfriday",
														"cybermonday",
														"christmas",
														"After_a_battle_WON",
														"After_a_battle_LOST",
														"After_3_sessions_STARTUP",
														"HUB_returning_from_worldmap"
													};
		public static bool Initialized = false;

		/// <summary>
		/// Last known values. They seed Firebase's defaults and are overwritten and saved after a
		/// successful fetch.
		/// </summary>
		Dictionary<string, object> configData;
		/// <summary>
		/// Holds one multicast delegate per key. It is never cleared, so SendCallbacks replays it
		/// every time.
		/// </summary>
		Dictionary<string, Action<object>> preInitializedRequests = new Dictionary<string, Action<object>>();

		/// <summary>
		/// Rebuilt from scratch on each OnFetched, with one handler per enabled key; each handler
		/// ignores other keys.
		/// </summary>
		public static event EventManager.GenericDoubleDelegate<string, Action<object>> OnCheckKeyEnabled;

		protected override void Ini()
		{
			// Runs once now so that configData exists before Start, and again whenever cloud data
			// reloads.
			WelbeVel.Cloud.CloudDatabase.OnDataLoaded += DataLoaded;
			DataLoaded();
		}

		void DataLoaded()
		{
			configData = SerializeToString.XmlDeserializeFromString<Dictionary<string, object>>(
				SecurePlayerPrefs.GetString("RemoteConfigSavedData", string.Empty)
			) ?? EmptyDefaults();

			// The seasonal keys are forced to 0 in the local copy on every load, so they are off
			// in the defaults handed to Firebase.
			configData["halloween_enabled"] = 0;
			configData["blackfriday"] = 0;
			configData["cybermonday"] = 0;
			configData["christmas"] = 0;
		}

		// Use this for initialization
		void Start()
		{
			if (configData == null)
			{
				DataLoaded();
			}

			// OnFetched below answers from these defaults straight away, before the network result
			// arrives.
			FirebaseRemoteConfig.SetDefaults(configData);
			Task fetchTask = FirebaseRemoteConfig.FetchAsync();
			// Continues on the captured synchronization context rather than a thread-pool thread.
			fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());

			OnFetched();
		}

		Dictionary<string, object> EmptyDefaults()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			//If you add keys, place them at the end!
			int counter = 0;
			dict.Add(Keys[counter], 0); counter++; // houseads
			dict.Add(Keys[counter], 0); counter++; // Old_fullscreen_offers_active
			dict.Add(Keys[counter], 1); counter++; // interstitial_ads_enabled
			dict.Add(Keys[counter], 600); counter++; // fullscreen_offer_cooldown
			dict.Add(Keys[counter], 0); counter++; // halloween_enabled
			dict.Add(Keys[counter], 0); counter++; // blackfriday
			dict.Add(Keys[counter], 0); counter++; // cybermonday
			dict.Add(Keys[counter], 0); counter++; // christmas
			dict.Add(Keys[counter], 0); counter++; // After_a_battle_WON
			dict.Add(Keys[counter], 0); counter++; // After_a_battle_LOST
			dict.Add(Keys[counter], 0); counter++; // After_3_sessions_STARTUP
			dict.Add(Keys[counter], 0); counter++; // HUB_returning_from_worldmap

			return dict;
		}

		void FetchComplete(Task fetchTask)
		{
			if (fetchTask.IsCanceled)
			{
				Debug.Log("Remote Config: Fetch canceled.");
			}
			else if (fetchTask.IsFaulted)
			{
				Debug.Log("Remote Config: Fetch encountered an error.");
			}
			else if (fetchTask.IsCompleted)
			{
				Debug.Log("Remote Config: Fetch completed successfully!");
			}

			var info = FirebaseRemoteConfig.Info;
			// Only Success activates, saves and sets Initialized. Failure or Pending leave
			// requests queueing.
			switch (info.LastFetchStatus)
			{
				case LastFetchStatus.Success:
					FirebaseRemoteConfig.ActivateFetched();
					Debug.Log("Remote Config: Remote data loaded and ready");
					// OnFetched and InitializeComplete each call SendCallbacks, so queued
					// callbacks for enabled keys run twice here.
					OnFetched(true);

					InitializeComplete();
					break;
				case LastFetchStatus.Failure:
					switch (info.LastFetchFailureReason)
					{
						case FetchFailureReason.Error:
							Debug.Log("Remote Config: Fetch failed for unknown reason");
							break;
						case FetchFailureReason.Throttled:
							Debug.Log("Remote Config: Fetch throttled until " + info.ThrottledEndTime);
							break;
					}
					break;
				case LastFetchStatus.Pending:
					Debug.Log("Remote Config: Latest Fetch call still pending.");
					break;
			}
		}

		void OnFetched(bool save = false)
		{
			int count = Keys.Length;
			// Also drops any handlers added to the public event from outside.
			OnCheckKeyEnabled = null;

			for (int i = 0; i < count; i++)
			{
				ConfigValue val = FirebaseRemoteConfig.GetValue(Keys[i]);
				int tempI = i;

				// Example: fullscreen_offer_cooldown at 600 registers a handler that passes 600 as
				// a boxed long. A key at 0 gets no handler, so its callbacks are never called.
				if (val.LongValue > 0)
				{
					object tempValue = val.LongValue;

					OnCheckKeyEnabled += (string key, Action<object> callback) => {
						if (key != Keys[tempI])
							return;

						callback(tempValue);
					};

					Debug.Log("~Remote config~ registering: " + Keys[i]);
				}
				else
				{
					Debug.Log("~Remote config~ not registering: " + Keys[i]);
				}

				if (save)
				{
					configData[Keys[i]] = val.LongValue;
				}
			}

			if (save)
				SecurePlayerPrefs.SetString("RemoteConfigSavedData", SerializeToString.XmlSerializeToString(configData));

			SendCallbacks();
		}

		public static void CheckKeyEnabled(string key, Action<object> callback)
		{
			// Before initialization, the callback is stored, or combined into the key's delegate
			// unless it equals the stored one. After initialization, it is only answered.
			if (!Initialized && !Instance.preInitializedRequests.ContainsKey(key))
			{
				Instance.preInitializedRequests.Add(key, callback);
			}
			else if (!Initialized && Instance.preInitializedRequests[key] != callback)
			{
				Instance.preInitializedRequests[key] += callback;
			}

			if (OnCheckKeyEnabled != null)
				OnCheckKeyEnabled(key, callback);
		}

		void InitializeComplete()
		{
			Initialized = true;
			SendCallbacks();
		}

		void SendCallbacks()
		{
			// Each replayed delegate equals its stored entry, so CheckKeyEnabled leaves the
			// dictionary unchanged during enumeration.
			foreach (KeyValuePair<string, Action<object>> item in preInitializedRequests)
			{
				CheckKeyEnabled(item.Key, item.Value);
			}
		}
	}
}
