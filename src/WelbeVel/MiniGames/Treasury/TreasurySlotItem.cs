/*
 * Drives one treasury slot's view: its icon, its normal, inactive and selected states, and a
 * bottom label showing locked, countdown or ready text. The localized ready and locked strings are
 * cached on enable and refreshed on each localization event, so the treasure overload of
 * SetBottomText should run after enable. The countdown case also writes the gem cost on the unlock
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using WelbeVel.UI;
using System;

namespace WelbeVel.MiniGames.Treasury
{
	public class TreasurySlotItem : MonoBehaviour
	{
		public UIButton Button;
		public Image IconImage;
		public Text TimerText;
		[Space]
		public GameObject NormalState;
		public GameObject InActiveState;
		public GameObject Selected;

		public UIButton OpenButton;
		public UIButton GemUnlockButton;
		public UIButton AdButton;

		[Space]
		public Color ReadyColor = Color.green;
		public Color TimerColor = Color.red;
		public Color LockedColor = Color.red;

		[Header ("Localization")]
		[TermsPopup]
		public string ReadyLocalization = "TreasureChest/READY";
		[TermsPopup]
		public string LockedLocalization = "TreasureChest/Locked";

		protected string _readyLocalized;
		protected string _lockedLocalized;


		public void SetIcon (Sprite icon)
		{
			if (IconImage != null)
			{
				IconImage.sprite = icon;
			}
		}

		protected virtual void OnEnable ()
		{

			LocalizationManager.OnLocalizeEvent += SetLocalizationText;
			SetLocalizationText ();
		}

		protected virtual void OnDisable ()
		{
			LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
		}

		protected virtual void SetLocalizationText ()
		{
			_readyLocalized = ScriptLocalization.Get (ReadyLocalization);
			_lockedLocalized = ScriptLocalization.Get (LockedLocalization);
		}

		public void SetBottomText (string value, Color color)
		{
			if (TimerText != null)
			{
				TimerText.text = value;
				TimerText.color = color;
			}
		}

		public void SetBottomText (TreasuryItemsData.TreasureInfo treasureInfo)
		{
			// RemainingTime is read as an absolute UTC tick deadline, so subtracting now gives the
			// time left, which is negative once it has passed.
			TimeSpan timer =
			new TimeSpan (treasureInfo.RemainingTime - DateTime.UtcNow.Ticks);


			// A slot-only treasure whose unlock hasn't started shows locked regardless of its
			// time.
			if (!treasureInfo.Unlocking && treasureInfo.SlotOnly)
			{
				SetBottomText (_lockedLocalized, LockedColor);
			} else
			if (timer.Ticks >= 0 && treasureInfo.SlotOnly)
			{
				// Example: 1h 30m 5s left shows 01:30:05.
				string str = string.Format ("{0:D2}:{1:D2}:{2:D2}", timer.Hours, timer.Minutes, timer.Seconds);
				SetBottomText (str, TimerColor);

				if (GemUnlockButton != null)
				{
					// Gem cost is one per started two hours: 5400 s left gives ceil(0.75) = 1, and
					// 7201 s gives 2.
					GemUnlockButton.Text.text = Mathf.CeilToInt ((float)(TimeSpan.FromTicks (timer.Ticks).TotalSeconds / 7200.0)).ToString ();
				}
			}
			else
			{
				SetBottomText (_readyLocalized, ReadyColor);
				// Expired and non-slot treasures show ready and get RemainingTime set to -1.
				treasureInfo.RemainingTime = -1;
			} 
		}

		public void SetState (bool active)
		{
			if (NormalState != null)
			{
				NormalState.SetActive (active);
			}

			if (InActiveState != null)
			{
				InActiveState.SetActive (!active);
			}
		}

		public void SetSelected (bool value)
		{
			if (Selected != null)
			{
				Selected.SetActive (value);
			}
		}


	}

}
