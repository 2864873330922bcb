/*
 * Market row with a quantity picker. Plus and minus buttons repeat while held, add-all and
 * remove-all jump to the limits, and the row shows the chosen amount, its total cost and the owned
 * count. The amount is clamped between 0 and MaxStackSize minus TotalOwend, and each change
 * reports the applied delta through OnCostChange. While plus or minus is held, Update keeps adding
 * with a speed that ramps up, and a hub event locks the market scroll until release.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace WelbeVel.UI
{
    public class MarketListItem : WelbeVel.Hub.BuySelectListItem
    {
        public UnityEngine.UI.Text NameText;
        public UnityEngine.UI.Text CostText;
        public UnityEngine.UI.Text OwendText;
        public UnityEngine.UI.Text TotalText;
        public UnityEngine.UI.Text AmountText;
        public UnityEngine.UI.Text LvlText;

        [Space]
        public GameObject AmountObj;
        public GameObject LockedObj;
        public Transform ValueFloaterPos;

        [Space]
        public UIButton AddAll;
        public UIButton RemoveAll;
        public UIButton AddButton;
        public UIButton SubtractButton;

        [Space]
        public UnityEngine.UI.Image IconImage;
        /// <summary>
        /// Invoked with the delta actually applied after clamping and with this row, so listeners
        /// can adjust running totals.
        /// </summary>
        public Action<int,MarketListItem> OnCostChange;

        public ItemType ItemType;

        /// <summary>
        /// Together with TotalOwend, bounds the picker: at most MaxStackSize - TotalOwend units can
        /// be chosen.
        /// </summary>
        public int MaxStackSize;
        public int ItemCost;
        public int TotalOwend;
        public int Amount
        { 
            get
            {
                return _amount;
            }
            set 
            {
                SetAmount( value ); 
            }
        }
        /// <summary>
        /// Direction of the held button: 1, -1, or 0 when none is held. Update repeats additions
        /// while it is non-zero.
        /// </summary>
        protected int _addAmount;

        public bool isBuyItem;
        /// <summary>
        /// Records whether this row has raised the scroll-lock event, so a press raises it only
        /// once.
        /// </summary>
        bool scrollisLocked;

        protected int _amount;
        /// <summary>
        /// Hold ramp factor between 0 and 1, reset to 0 whenever no button is held.
        /// </summary>
        protected float _speed;
        // Use this for initialization
        protected void Awake()
        { 
            if (AddButton != null)
            {
                // A press adds one unit immediately; Update continues adding while the button
                // stays down.
                AddButton.onDown.AddListener(() => { _addAmount = 1; AddAmount(1); LockScroll(); });
                AddButton.onUp.AddListener(() => { _addAmount = 0; UnlockScroll(false); });
            }
            if (SubtractButton != null)
            {
                SubtractButton.onDown.AddListener(() => { _addAmount = -1; AddAmount(-1); LockScroll(); });
                SubtractButton.onUp.AddListener(() => { _addAmount = 0; UnlockScroll(false); });
            }
            if (AddAll != null)
            {
                AddAll.onClick.AddListener(OnAddAll);
            }
            if (RemoveAll != null)
            {
                // Adds the negative of the current amount, bringing it to 0 and reporting that
                // negative delta.
                RemoveAll.onClick.AddListener(() => AddAmount(-Amount));
            }
        }
        protected virtual void OnAddAll()
        {
            // For buy rows, owned units are also subtracted: MaxStackSize 10, owned 3 and Amount 2
            // add 5, reaching 7. Other rows ask for MaxStackSize - Amount, which AddAmount still
            // clamps to MaxStackSize - TotalOwend.
            if (isBuyItem)
            {
                AddAmount(MaxStackSize - Amount - TotalOwend);
            }
            else
            {
                AddAmount(MaxStackSize - Amount);
            }
        }
        
        // Update is called once per frame
        public virtual void Update()
        { 
            // Stops repeating once the next step would leave the range. At Amount 0 holding minus,
            // -1 is below 0; at Amount 7 with bound 7 holding plus, 8 exceeds it.
            if (_addAmount + Amount < 0 || (_addAmount + Amount) > (MaxStackSize - TotalOwend))
            { 
                _addAmount = 0;
            }

            if (_addAmount != 0)
            { 
                // Speed grows by half the frame time each frame and is clamped at 1, which takes
                // two seconds of holding.
                _speed += Time.deltaTime* .5f;
                _speed = Mathf.Clamp01(_speed);
                // RoundToInt turns speeds below 0.5 into a step of 0, so nothing repeats for about
                // the first second. After that, one unit is added per frame.
                AddAmount(Mathf.RoundToInt(_addAmount * _speed));
            }
            else
            { 
                _speed = 0;
            }
        }

        public void SetAmount(int value)
        { 
            _amount = value;
            if (AmountText != null)
            { 
                AmountText.text = value.ToString();
            }
            SetButtonState();
            if (TotalText != null)
            {
                // Total uses the last ItemCost from SetCost, for example 4 × 25 = 100.
                TotalText.text = (value * ItemCost).ToString();
            }
        }

        public void SetIcon(Sprite icon)
        { 
            if (IconImage != null)
            { 
                IconImage.sprite = icon;
            }
        }

        public void SetOwend(int value)
        {
            if (OwendText != null)
            { 
                if (isBuyItem)
                {
                    // Buy rows show owned over stack size, such as 3/10, with the size part in
                    // smaller text.
                    OwendText.text = value.ToString()+"<Size=20>/"+MaxStackSize+"</Size>";
                }
                else
                {
                    OwendText.text = value.ToString();
                }
              
            }
            SetButtonState();
        }

        public void SetCost( int value)
        { 
            if ( CostText != null)
            { 
                CostText.text = value.ToString();
            }
            // The total label is only recomputed in SetAmount, so a cost change appears there on
            // the next amount change.
            ItemCost = value;
        }

        public void SetName(string value)
        { 
            if ( NameText != null)
            { 
                NameText.text = value;
            }
        }

        public void AddAmount( int value)
        {
            // The upper bound is MaxStackSize - TotalOwend, so owned units count against the
            // stack; OnCostChange receives the applied delta after clamping.
            int previous = Amount;
            Amount = Mathf.Clamp((Amount + value), 0, MaxStackSize - TotalOwend);
            if (OnCostChange != null)
            {
                OnCostChange( Amount - previous, this);
            }
        }

        protected void SetButtonState()
        {
            if ( SubtractButton != null)
            {
                SubtractButton.Interactable = _amount > 0;
            }
            if ( AddButton != null)
            {
                // Plus stays enabled while the amount is below MaxStackSize - TotalOwend, the same
                // bound AddAmount clamps to.
                AddButton.Interactable = _amount < MaxStackSize - TotalOwend;
            }
            if (AddAll != null)
            {
                AddAll.Interactable = _amount < MaxStackSize - TotalOwend;
            }
            if (RemoveAll != null)
            {
                RemoveAll.Interactable = _amount > 0;
            }
            // At 0 or at MaxStackSize the unlock event is raised unconditionally. scrollisLocked
            // is left true, so the next LockScroll raises nothing until a non-forced UnlockScroll
            // clears it.
            if(_amount == 0 || _amount == MaxStackSize)
            {
                scrollisLocked = true;
                UnlockScroll(true);
            }
        }

        public void SetLocked(bool value)
        { 
            if ( AmountObj != null)
            { 
                // The amount controls and the locked overlay are shown exclusively of each other.
                AmountObj.SetActive( !value);
            }
            if ( LockedObj != null)
            { 
                LockedObj.SetActive( value);
            }
        }

        public override void SetLevel(int level)
        {
            base.SetLevel(level);
            if ( LvlText != null)
            { 
                // Adds a TIER prefix to the level after the base class handles it.
                LvlText.text = "TIER "+level.ToString();
            }
        }
        private void LockScroll()
        { 
            // Raises the lock event only if this row has not already raised one.
            if ( !scrollisLocked)
            { 
                HubEvents.MarketScrollLockActive();
                scrollisLocked = true;
            }
        }
        private void UnlockScroll( bool forceUnlock)
        { 
            // Forced calls always raise the unlock event but leave scrollisLocked as it is;
            // non-forced calls clear it, allowing the next press to lock again.
            if ( scrollisLocked || forceUnlock)
            { 
                HubEvents.MarketScrollLockUnactive();
                if (!forceUnlock)
                {
                    scrollisLocked = false;
                }
            }
        }

    }
}
