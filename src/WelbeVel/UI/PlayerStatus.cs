/*
 * Adds player-driven HUD parts to Status. It subscribes to EventManager's player events on enable
 * and shows full health and zero speed at first. When the player registers, it caches the Player
 * component and sets the level text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
	public class PlayerStatus : Status
	{
		private Player player;
		public Image SpeedBar;
		public Text SpeedText;

		protected override void OnEnable()
		{
			base.OnEnable();
			
			EventManager.OnRegisterPlayer += OnRegisterPlayer;
			EventManager.OnPlayerHealthChanged += HealthChanged;
			EventManager.OnPlayerCrewChanged += CrewChanged;
			EventManager.OnPlayerSpeedChanged += EventManager_OnPlayerSpeedChanged;
			
			HealthChanged(1f);
			EventManager_OnPlayerSpeedChanged(0f);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			
			EventManager.OnRegisterPlayer -= OnRegisterPlayer;
			EventManager.OnPlayerHealthChanged -= HealthChanged;
			EventManager.OnPlayerCrewChanged -= CrewChanged;
			EventManager.OnPlayerSpeedChanged -= EventManager_OnPlayerSpeedChanged;
		}

		protected void OnRegisterPlayer(Transform trans)
		{
			player = trans.GetComponent<Player>();

			// Shown one above Account.Level, so a stored 0 reads as level 1.
			Level.text = (Singleton<Account>.Instance.Level + 1).ToString();
		}
		
		private void EventManager_OnPlayerSpeedChanged(float item)
		{
			if (SpeedBar != null)
			{
				// The value's sign is dropped, so moving in reverse still fills the bar.
				SpeedBar.fillAmount = Mathf.Abs(item);
			}

			if (player != null)
			{
				// Knots are the rounded fraction times the ship's speed, e.g. |-0.5| × 30 = 15;
				// before a player registers, the text reads 0.
				var value = Mathf.Round(Mathf.Abs(item) * player.Speed);

				if (SpeedText != null)
				{
					SpeedText.text = value.ToString() + " <size=16>KN</size>";
				}
			}
			else
			{
				if (SpeedText != null)
				{
					SpeedText.text = "0 <size=16>KN</size>";
				}
			}
		}
	}
}
