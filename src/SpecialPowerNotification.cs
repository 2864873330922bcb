/*
 * Keeps one text label in step with the account's count for SpecialType, refreshing it on enable
 * and on every account OnChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class SpecialPowerNotification : MonoBehaviour 
{
	public Text NotificationText;
	public SpecialType SpecialType;
	public Color NormalColor = Color.white;
	public Color EmptyColor = Color.red;

	void OnEnable()
	{
		Singleton<Account>.Instance.OnChanged += OnChanged;

		OnChanged();
	}

	void OnDisable()
	{
		Singleton<Account>.Instance.OnChanged -= OnChanged;
	}

	private void OnChanged()
	{
		if (NotificationText != null)
		{
			// A missing key counts as zero and shows "0" in EmptyColor.
			if (Singleton<Account>.Instance.SpecialPowerAmounts.Property.ContainsKey(SpecialType))
			{
				var amount = Singleton<Account>.Instance.SpecialPowerAmounts.Property[SpecialType];
				NotificationText.text = amount.ToString();
				// Any amount above 0 uses NormalColor; 0 or less uses EmptyColor.
				NotificationText.color = (amount > 0 ? NormalColor : EmptyColor);
			}
			else
			{
				NotificationText.text = "0";
				NotificationText.color = EmptyColor;
			}
		}
	}
}
