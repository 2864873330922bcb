/*
 * Shows one ShipEquipment as a card: image, owner, tier, level, experience bar and six stats, with
 * the stats, tier and level capped for display by the CeilTo methods. The card appears and
 * disappears by tweening its uniform scale through ScaleTo, starting from the zero scale set in
 * Start. Enable fills the card and grows it to full size, and Disable clears it, shrinks it to
 * zero, then deactivates the GameObject once the tween ends. Compare and SetTextBackToDefaultColor
 * tint the stat texts against another item, using the color DamageText had at Start as the
 * default.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShipItemCard : MonoBehaviour
{
	public Tween _moveTween, _scaleTween;
	
	/// <summary>
	/// True while the card shows an item. Enable ignores calls while it is set, so Disable must run
	/// before the card takes a new item.
	/// </summary>
	public bool Used;
	public ShipEquipment Item;

	public Image ItemIMG;

	[Space]
	public Text ItemOwnerTXT;
	public Text TierTXT;
	public Text LVLTXT;
	public Image Experience;

	[Space]
	public Text DamageText;
	public Text SpeedText;
	public Text CrewText;
	public Text DefenseText;
	public Text ReloadSpeedText;
	public Text HandlingText;

	/// <summary>
	/// Display caps only: the CeilTo methods lower shown values to these, while Item keeps the raw
	/// numbers.
	/// </summary>
	public int maxStatLimit = 999;
	public int maxTierLimit = 9;
	public int maxLVLLimit = 9;

	/// <summary>
	/// Experience that fills the bar completely; 250 points gives a fill of 0.25.
	/// </summary>
	private float testMaxExperience = 1000;
	private Color defaultColor;
	/// <summary>
	/// Full card size, read from sizeDelta in Start; ScaleTo treats it as scale 1.
	/// </summary>
	private Vector2 cardSize;

	public void Disable()
	{
		Item = null;
		Used = false;
		// The true flag makes the finished shrink call SwitchEnabled, which hides the object
		// because Used is now false.
		ScaleTo(Vector2.zero, 0.1f, true);
	}

	public void Compare(ShipEquipment p_otherItem)
	{
		// Green only when this item's stat is strictly higher; equal values show red.
		DamageText.color = Item.Damage > p_otherItem.Damage ? Color.green : Color.red;
		SpeedText.color = Item.Speed > p_otherItem.Speed ? Color.green : Color.red;
		CrewText.color = Item.Crew > p_otherItem.Crew ? Color.green : Color.red;
		DefenseText.color = Item.Defense > p_otherItem.Defense ? Color.green : Color.red;
		ReloadSpeedText.color = Item.ReloadSpeed > p_otherItem.ReloadSpeed ? Color.green : Color.red;
		HandlingText.color = Item.Handling > p_otherItem.Handling ? Color.green : Color.red;
	}

	public void SetTextBackToDefaultColor()
	{
		DamageText.color = defaultColor;
		SpeedText.color = defaultColor;
		CrewText.color = defaultColor;
		DefenseText.color = defaultColor;
		ReloadSpeedText.color = defaultColor;
		HandlingText.color = defaultColor;
		
	}

	public void Enable(ShipEquipment p_item)
	{
		if (Used)
			return;
				
		// Needs Start to have run first, as defaultColor is only read there.
		SetTextBackToDefaultColor();

		gameObject.SetActive(true);
		ScaleTo(cardSize, 0.5f);
		Used = true;
		SetItem(p_item);
	}

	public void Pause()
	{
		ScaleTo(cardSize * 0.75f, 0.5f);
	}

	public void Unpause()
	{
		ScaleTo(cardSize, 0.5f);
	}
	

	public void SetItem(ShipEquipment p_item)
	{
		if (p_item == null)
		{
			Debug.LogError("No item to set");
			return;
		}

		Item = p_item;

		SetCardImage(p_item.sprite);
		SetCardOwner(p_item);
		SetCardTier(p_item.Tier);
		SetCardLVL(p_item.Level);
		SetCardExperience(p_item.Experience);
		SetCardDamage(p_item.Damage);
		SetCardSpeed(p_item.Speed);
		SetCardCrew(p_item.Crew);
		SetCardDefense(p_item.Defense);
		SetCardReloadSpeed(p_item.ReloadSpeed);
		SetCardHandling(p_item.Handling);
	}


	public void SetCardImage(Sprite p_image)
	{
		if (ItemIMG != null)
		{
			ItemIMG.sprite = p_image;
		}
	}

	public void SetCardOwner(ShipEquipment p_item)
	{
		if (ItemOwnerTXT != null)
		{
			ItemOwnerTXT.text = p_item.Equiped ? "Ship" : "Inventory";
		}
	}


	public void SetCardTier(int p_number)
	{
		if (TierTXT != null)
		{
			TierTXT.text = "Tier <size=45>" + CeilToMaxTier(p_number) + "</size>";
		}
	}

	public void SetCardLVL(int p_number)
	{
		if (LVLTXT != null)
		{
			LVLTXT.text = "LVL <size=45>" + CeilToMaxLVL(p_number) + "</size>";
		}
	}

	public void SetCardExperience(int p_experiencePoints)
	{
		Experience.fillAmount = p_experiencePoints / testMaxExperience;
	}

	public void SetCardDamage(int p_number)
	{
		if (DamageText != null)
		{
			DamageText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public void SetCardSpeed(int p_number)
	{
		if (SpeedText != null)
		{
			SpeedText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public void SetCardCrew(int p_number)
	{
		if (CrewText != null)
		{
			CrewText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public void SetCardDefense(int p_number)
	{
		if (DefenseText != null)
		{
			DefenseText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public void SetCardReloadSpeed(int p_number)
	{
		if (ReloadSpeedText != null)
		{
			ReloadSpeedText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public void SetCardHandling(int p_number)
	{
		if (HandlingText != null)
		{
			HandlingText.text = CeilToMaxStats(p_number).ToString();
		}
	}

	public int CeilToMaxStats(int p_number)
	{
		// Caps only the top: 1234 becomes 999, while negative values pass through unchanged.
		return p_number > maxStatLimit ? maxStatLimit : p_number;
	}

	public int CeilToMaxTier(int p_number)
	{
		return p_number > maxTierLimit ? maxTierLimit : p_number;
	}

	public int CeilToMaxLVL(int p_number)
	{
		return p_number > maxLVLLimit ? maxLVLLimit : p_number;
	}


	void Start()
	{
		defaultColor = DamageText.color;
		
		var corner = ((RectTransform) transform).sizeDelta;
		cardSize = new Vector2(corner.x, corner.y);
		
		transform.localScale = new Vector2(0f,0f);
	}
	
    	public virtual void ScaleTo(Vector2 p_preferedSize, float p_duration, bool p_switchEnabled = false)
    	{
    		// Stops any running scale tween so the new target replaces it instead of competing
    		// with it.
    		_scaleTween.Kill();

    		var originSizeDelta = ((RectTransform) transform).sizeDelta;
    		var originScale = transform.localScale.x;

    		var xSizeScaleDiff = p_preferedSize.x / originSizeDelta.x;
    		var ySizeScaleDiff = p_preferedSize.y / originSizeDelta.y;

    		// Uses the larger per-axis ratio of target size to the rect's current size as one
    		// uniform scale; sizeDelta itself is left alone. With a 200x300 card, a 150x225 target
    		// gives 0.75 on both axes, so scale 0.75, and Vector2.zero gives 0.
    		originScale = xSizeScaleDiff < ySizeScaleDiff ? ySizeScaleDiff : xSizeScaleDiff;

    		if (p_switchEnabled)
    		{
    			_scaleTween = transform.DOScale(originScale, p_duration).OnComplete(SwitchEnabled);
    		}
    		else
    		{
    			_scaleTween = transform.DOScale(originScale, p_duration);
    		}
    	}

    	protected virtual void SwitchEnabled()
    	{
    		// Runs when a shrink finishes. If Enable set Used again during the tween, the card
    		// stays active.
    		gameObject.SetActive(Used);
    	}
}
