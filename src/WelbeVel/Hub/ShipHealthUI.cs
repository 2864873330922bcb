	/*
	 * Hub panel that shows ship health from the PlayerData health modifier and offers a paid
	 * repair. CheckHealth works out the cost when the panel is enabled and whenever the current
	 * ship id changes. RepairClicked charges that cost and restores the modifier to 1.
	 */
	using UnityEngine;
	using UnityEngine.UI;
	using WelbeVel.UI;
	using DG.Tweening;
	using WelbeVel.Utility;
	using WelbeVel;

namespace WelbeVel.Hub
{
	public class ShipHealthUI : MonoBehaviour
	{
		[SerializeField]
		protected Image shipHealthBar;

		[SerializeField]
		protected UIButton repairShipButton;

		[SerializeField]
		protected Text shipRepairCostText;

		[SerializeField] 
		protected Transform GoldLocation;
		
		[SerializeField]
		protected CanvasGroup canvasGroup;

		protected int repairCost;

		/// <summary>
		/// Added to the stored modifier before it is displayed and priced.
		/// </summary>
		public float test;
		
		protected virtual void Awake()
		{
			shipHealthBar.fillAmount = PlayerData.GetHealthModifier();
			
			repairShipButton.onClick.AddListener(RepairClicked);
		}

		protected virtual void OnEnable()
		{
			Singleton<Account>.Instance.CurrentShipId.OnChanged += CheckHealth;
			CheckHealth();
		}
		
		protected virtual void OnDisable()
		{
			Singleton<Account>.Instance.CurrentShipId.OnChanged -= CheckHealth;
		}
		
		protected virtual void CheckHealth()
		{
			var health = PlayerData.GetHealthModifier() + test;

			shipHealthBar.fillAmount = health;

			// Repair is offered only below full health; at 1 or above the button is disabled and
			// dimmed.
			if (health < 1f)
			{
				var playerShip = Singleton<Account>.Instance.CurrentPlayerShipData;

				var hullStatWorth = RewardManager.CalcUpgrade(UpgradeSlotType.Hull, playerShip, playerShip.GetShipStats());
				var maxHullUpgrade = Singleton<Database>.Instance.GlobalStats.GetShipStats(UpgradeSlotType.Hull).Value;

				// Ratio of the ship's hull upgrade worth to the global hull value, which sets the
				// ceiling on the base cost.
				var relativeHullUpgradeWorth = hullStatWorth / maxHullUpgrade;

				var damage = 1f + -health;

				// The base is 20% of hard currency, clamped between 10 and ratio × 1500. With 1000
				// currency and a ratio of 0.5 the base is 200; at health 0.6 the damage is 0.4, so
				// ceil(80) gives 80, which then stays within 10 to 2500.
				var repairCostPerc = Mathf.Clamp(Singleton<Account>.Instance.HardCurrencyProperty.Property * 0.2f, 10f, relativeHullUpgradeWorth * 1500f);
				repairCost = Mathf.Clamp(Mathf.CeilToInt(damage * repairCostPerc), 10, 2500);

				shipRepairCostText.text = repairCost.ToString();
				
				repairShipButton.Interactable = true;
				canvasGroup.alpha = 1f;
			} 
			else
			{
				repairShipButton.Interactable = false;
				canvasGroup.alpha = 0.5f;

				shipRepairCostText.text = "0";
			}
		}
		
		protected virtual void RepairClicked()
		{
			// Charges the cost from the last CheckHealth; health is restored only if the purchase
			// succeeds.
			if (Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(repairCost, GoldLocation.position))
			{
				PlayerData.SetHealthModifier(1f);
				
				// The bar animates up to full, while the modifier is already set to 1.
				shipHealthBar.DOFillAmount(1f, 1.2f).SetEase(Ease.OutBounce);
				
				repairShipButton.Interactable = false;
				canvasGroup.alpha = 0.5f;

				shipRepairCostText.text = "0";
			}
		}
	}
}
