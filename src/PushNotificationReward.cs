/*
 * Saves each Firebase message's data as a reward key and integer amount in SecurePlayerPrefs while
 * this component is alive, then logs the last pair to analytics.
 */
using System.Collections.Generic;
using Firebase.Analytics;
using Firebase.Messaging;
using UnityEngine;

public class PushNotificationReward : MonoBehaviour {

	private void Awake()
	{
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	private void OnDestroy()
	{
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
	}

	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		string key = string.Empty;
		string value = string.Empty;

		foreach (KeyValuePair<string, string> entry in e.Message.Data)
		{
			key = entry.Key;
			value = entry.Value;

			// Every entry writes the same two prefs, so the last pair wins; a value that is not an
			// integer makes int.Parse throw.
			SecurePlayerPrefs.SetString("PushNotificationRewardKey", key);
			SecurePlayerPrefs.SetInt("PushNotificationRewardValue", int.Parse(value));
		}

		FirebaseAnalytics.LogEvent("notification_gifts", new Parameter("key_value", key + " " + value));
	}
}
