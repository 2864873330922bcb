/*
 * UI slot that shows one inventory entry: icon, localized name, amount text and a fill bar of
 * CurrentAmount over MaxAmount. Initialize loads display data from the item database and binds the
 * entry. ReceiveAmount and DeductAmount change the shown amount and write it back to the bound
 * entry, and ResetSlot returns the slot to an empty None state. Setting CurrentAmount dims the
 * slot to alpha 0.7 and hides its frame when the amount is zero or below. The slot listens for
 * language changes while it exists so its name can be localized again.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour {

    public ItemType Type;
    public int IndexNum;
    public int ItemNum;
    private InventoryItem curItem;
    public Text Namefield;
    public Image Spritefield;
    public Image CapacitySlider;//This should be hooked up to the fill rate of the background image
    public Text AmountText;
    public int MaxAmount;
    public string AmountPrefix;
    public System.Action<InventorySlot> Callback;

    [Space]
    public CanvasGroup CanvasGroup;//should be set with this slot
    public GameObject Frame;//Set this inactive when the slot has 0 value

    protected int _currentAmount;
    Database.Item item;

    public InventoryItem CurrentItem { get { return curItem; } }
    public int CurrentAmount
    {
        get { return _currentAmount; }
        set {
            _currentAmount = value;
            if (CanvasGroup != null)
                CanvasGroup.alpha = value <= 0 ? 0.7f : 1;
            if (Frame != null)
                Frame.SetActive(value > 0);
        }
    }

    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so the static event does not call a
        // destroyed slot.
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    void OnDestroy()
    {
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }

    //Set values that will dictate the slot's behaviour
    public virtual void Initialize(InventoryItem i_item, int amount = 0)
    {
        // A nonzero amount argument overrides the entry's own amount, while 0 means use the
        // entry's amount.
        int v_amount = amount;
        if (i_item != null)
        {
            v_amount = amount == 0 ? (int)i_item.Amount : amount;
            // When type and amount already match, only the bound entry and the capacity display
            // are refreshed; icon and name stay as they are.
            if (Type == i_item.Type && CurrentAmount == v_amount)
            {
                curItem = i_item;
                SetCapacity();
                return;//slot isn't changed
            }
            // Kept in the item field so OnLanguageChanged can localize the name again later.
            item = Database.Instance.GetItem(i_item.Type);

            if (i_item.Type != ItemType.None)
            {
                Type = i_item.Type;
                Spritefield.sprite = item.Icon;
                Spritefield.enabled = true;
                if (Namefield != null)
                    Namefield.text = ScriptLocalization.Get("Resources/" + item.Name);
            }
            else
            {
                // For the None type the slot takes its Type from the database record and hides the
                // icon and name.
                Type = item.Type;
                Spritefield.enabled = false;
                if (Namefield != null)
                    Namefield.text = string.Empty;
            }
            if (AmountText != null)
                AmountText.gameObject.SetActive(i_item.Type != ItemType.None);
        }
        // Also reached with a null entry, which only sets the amount and unbinds the entry.
        CurrentAmount = v_amount;
        curItem = i_item;
        ItemNum = (int)Type;
        SetCapacity();
    }

    /// <summary>
    /// Shows the entry's icon with a fixed gold header and its raw amount; CurrentAmount and the
    /// bound entry are left unchanged.
    /// </summary>
    public virtual void SetGoldReward(InventoryItem i_item)
    {
        item = Database.Instance.GetItem(i_item.Type);

        Type = i_item.Type;
        Spritefield.sprite = item.Icon;
        Spritefield.enabled = true;
        if (Namefield != null)
            Namefield.text = ScriptLocalization.Get("Header/Gold");

        AmountText.text = i_item.Amount.ToString();
    }

    public void SetCapacity()
    {
        if (CapacitySlider != null)
        {
            var progress = (float)CurrentAmount;
            var max = (float)MaxAmount;
            // Fill ratio, e.g. 30 of 120 gives 0.25.
            CapacitySlider.fillAmount = progress / max;
        }
        if (AmountText != null)
        {
            // Text is cleared for the None type, otherwise the amount is shown with AmountPrefix
            // in front when one is set.
            AmountText.text = Type != ItemType.None ? (string.IsNullOrEmpty(AmountPrefix) ? CurrentAmount.ToString() : AmountPrefix + CurrentAmount.ToString()) : null;
        }
    }

    public void ReceiveAmount(int amount, out bool success, out int amountLeft)
    {
        // Room left in the slot, and anything beyond it comes back as amountLeft; e.g. MaxAmount
        // 50, CurrentAmount 40 and amount 15 fills to 50 and returns 5.
        var v_receive = MaxAmount - CurrentAmount;
        // An amount that exactly fills the slot is accepted in full and reports success.
        if (amount <= v_receive)
        {
            CurrentAmount += amount;
            success = true;
            amountLeft = 0;
        }
        else
        {
            CurrentAmount = MaxAmount;
            amountLeft = amount - v_receive;
            success = false;
        }
        // Keeps the bound entry's amount in step with the slot so list-based totals see the
        // change.
        if (curItem != null)
            curItem.Amount = CurrentAmount;
        SetCapacity();
    }

    public void DeductAmount(int amount, out bool empty, out int CurrentSlotAmount)
    {
        // Clamped at zero, and empty reports whether nothing is left.
        CurrentAmount = Mathf.Max(CurrentAmount - amount, 0);
        CurrentSlotAmount = CurrentAmount;
        empty = CurrentAmount == 0;
        if (curItem != null)
            curItem.Amount = CurrentAmount;
        SetCapacity();
    }

    public void OnClick()
    {
        if (Callback != null)
            Callback(this);
    }

    /// <summary>
    /// Puts the slot in the empty None state with no bound entry; Initialize and RedrawSlots use
    /// this for slots past the item count.
    /// </summary>
    public void ResetSlot()
    {
        Spritefield.enabled = false;
        CapacitySlider.fillAmount = 0;
        AmountText.text = null;
        CurrentAmount = 0;
        Type = ItemType.None;
        curItem = null;
    }

    void OnLanguageChanged()
    {
        // item stays null until Initialize or SetGoldReward has loaded a database record.
        if (Namefield != null && item != null)
        {
            Namefield.text = ScriptLocalization.Get("Resources/" + item.Name);
        }
    }
}
