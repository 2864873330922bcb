/*
 * Button that buys PowerUpAmount of one special power for Price in currencyType, showing the
 * formatted price when it wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Utility;

[RequireComponent(typeof(WelbeVel.UI.UIButton))]
public class PurchaseSpecialPower : MonoBehaviour
{
	public SpecialType SpecialType;
	public int Price;
	public Text PriceText;
	public int PowerUpAmount = 1;
	public CurrencyType currencyType = CurrencyType.SoftCurrency;
	protected WelbeVel.UI.UIButton UIButton;

	protected void Awake()
	{
		UIButton = GetComponent<WelbeVel.UI.UIButton>();
		UIButton.onClick.AddListener(OnClick);


		if (PriceText != null)
		{
			PriceText.text =  UtilityFunctions.ConvertToMoney(Price);
		}
	}

	protected void OnClick()
	{
		// Only a true result from PurchaseItem grants the power; the button's position is passed
		// along with the price.
		if (Singleton<Account>.Instance.PurchaseItem(Price, currencyType, transform.position))
		{
			Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType] += PowerUpAmount;
			// Called after the count is raised, so listeners refreshing from the account see the
			// new amount.
			Singleton<Account>.Instance.AccountChanged();
		}
	}
}
