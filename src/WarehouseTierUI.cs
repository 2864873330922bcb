/*
 * A single warehouse tier panel. It shows a localized tier label that is refreshed on language
 * change, and it exposes its slots in the order the warehouse appends them.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarehouseTierUI : MonoBehaviour
{
    public Text TierText;

    public int TierNumber;

    [Space(10)]	[Header("Order first to last!")]
    public InventorySlot[] InventorySlots;

	public void Awake()
	{
		EventManager.OnLanguageChanged += OnLanguageChanged;
	}

	public void OnDestroy()
	{
		EventManager.OnLanguageChanged -= OnLanguageChanged;
	}

	void OnLanguageChanged()
	{
		TierText.text = I2.Loc.ScriptLocalization.Get("General/Tier") + " " + TierNumber;
	}
}
