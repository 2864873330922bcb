/*
 * Drives the in-battle special-power buttons. Each click sends SpecialClicked with a count of 1.
 * Amounts reported through the RequestSpecialAmount callback update that power's label and call
 * AccountChanged. Account changes refresh every label from SpecialPowerAmounts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WelbeVel.UI;
using UnityEngine.UI;
using WelbeVel;

public class SpecialPowers : MonoBehaviour
{
	[Serializable]
	public class Power
	{
		public SpecialType Type;
		public UIButton Button;
		public Text Label;
		public GameObject Infinite;
		
		[HideInInspector]
		public int Amount;
	}

	public Color NormalColor = Color.white;
	public Color EmptyColor = Color.red;
	
	public List<Power> Specials = new List<Power>();

	void Start()
	{
		foreach (var special in Specials)
		{
			// Copied to a local so each lambda captures its own power type rather than the loop
			// variable.
			var temptype = special.Type;
			special.Button.onClick.AddListener(() =>
			{
				Onclick(temptype);
			});
		}
		// Runs in Start, after OnEnable, so the labels first show the account's values before
		// reported amounts overwrite them.
		EventManager.RequestSpecialAmount(OnSpecialAmountReceived);
	}
	
	protected void OnEnable()
	{
		Singleton<Account>.Instance.OnChanged += OnChanged;
		OnChanged();
		
	}
	
	protected void OnDisable()
	{
		Singleton<Account>.Instance.OnChanged -= OnChanged;
	}

	void Onclick(SpecialType type)
	{
		EventManager.SpecialClicked(type, 1);
	}
	
	void OnSpecialAmountReceived(SpecialType type, int amount)
	{
		// Find returns the first matching entry; amounts for types not in Specials are ignored.
		var special = Specials.Find(x => x.Type == type);
		
		if (special != null)
		{
			special.Amount = amount;
			special.Label.text = amount.ToString();
			// Zero shows red and any other value white.
			special.Label.color = amount == 0 ? Color.red : Color.white;
			
			Singleton<Account>.Instance.AccountChanged();
		}
	}
	
	void OnChanged()
	{
		foreach (var power in Specials)
		{

			if (Singleton<Account>.Instance.SpecialPowerAmounts.Property.ContainsKey(power.Type))
			{
				var amount = Singleton<Account>.Instance.SpecialPowerAmounts.Property[power.Type];
				power.Label.text = amount.ToString();
				// Any amount above 0 uses NormalColor; 0 or less uses EmptyColor.
				power.Label.color = (amount > 0 ? NormalColor : EmptyColor);
			}
			else
			{
				power.Label.text = "0";
				power.Label.color = EmptyColor;
			}
			
			// Airstrike gets the Infinite marker when the current ship has the AircraftCarrier
			// ability; this loop only turns it on.
			if (power.Type == SpecialType.Airstrike && Singleton<Account>.Instance.CurrentPlayerShipData.Ability == PlayerShipData.SpecialAbility.AircraftCarrier)
			{
				power.Infinite.SetActive(true);
			}
		}
	}
}
