/*
 * Shows a badge with the number of entries in the treasury save data and refreshes it whenever
 * that data raises its change event. On enable it loads the data if it is not yet loaded,
 * subscribes, and draws once; on disable it unsubscribes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WelbeVel.MiniGames.Treasury
{
	public class TreasureNotificationUI : MonoBehaviour
	{
		public TreasuryItemsData TreasuryItemsData;
		public Text NotificationText;
		public GameObject NotificationObject;

		protected virtual void OnEnable ()
		{
			if (TreasuryItemsData.TreasureSaveData == null)
			{
				TreasuryItemsData.Load ();
			}
			// The inspector value is replaced by the first Text found on this object or its
			// children.
			NotificationText = GetComponentInChildren<Text> ();
			if (TreasuryItemsData != null)
			{
				TreasuryItemsData.OnChanged += OnTreasureAdded;
			}
			OnTreasureAdded ();

		}

		protected virtual void OnDisable ()
		{
			if (TreasuryItemsData != null)
			{
				TreasuryItemsData.OnChanged -= OnTreasureAdded;
			}
		}

		protected virtual void OnTreasureAdded ()
		{
			int unlockableTreasureCount = TreasuryItemsData.TreasureSaveData.Count;

			if (NotificationObject != null)
			{
				// The badge hides when the count is zero.
				NotificationObject.SetActive (unlockableTreasureCount != 0);
			}

			if (NotificationText != null)
			{
				NotificationText.text = unlockableTreasureCount.ToString ();
			}
		}
	}
}
