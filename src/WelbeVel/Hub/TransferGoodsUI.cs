/*
 * Popup for choosing how many units of one item type to deliver. A slider picks a share of a
 * maximum, the labels and a fill bar show what would remain, and the deliver button hands an
 * InventoryItem with that amount to the caller's callback. Each popup call replaces earlier
 * callbacks, and closing or disabling clears them. The same window can instead show a treasure
 * requirement panel.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using System;
using WelbeVel.IAP.Products;

namespace WelbeVel.Hub
{
    public class TransferGoodsUI : MonoBehaviour
    {
        public UIButton[] CloseButtons;
        public UIButton DeliverButton;
        public Text AmountText;
        public Text DeliverAmountText;
        public Text TitleText;
        public Image ItemImage;
        public Slider DeliverSlider;
        public ShopData ShopData;

        public GameObject TransferGoodsPanel;
        public GameObject TreasureRequirementPanel;

        [Space]
        public Image AmountImage;

        protected Action<InventoryItem> _onDeliver;
        protected Action _onCancel;
        protected ItemType _itemType;
        protected int _totalInventory;
        protected int _maxAmount;
        protected int _maxStackSize;
        protected MarketBuyTab.MarketItem _marketItem;

        public void TransferGoodsPopup(string title, int totalInventory, int maxAmount, ItemType type, Action<InventoryItem> onDeliver, Action onCancel = null)
        {
            if (TransferGoodsPanel != null)
            {
                TransferGoodsPanel.SetActive(true);
            }

            if (TreasureRequirementPanel != null)
            {
                TreasureRequirementPanel.SetActive(false);
            }

            // Clearing first means callbacks from an earlier popup are never run by this one.
            _onDeliver = null;
            _onCancel = null;
            _onDeliver += onDeliver;

            if (onCancel != null)
            {
                _onCancel += onCancel;
            }

            _totalInventory = totalInventory;
            _maxAmount = maxAmount;
            _itemType = type;

            MarketBuyTab tab = null;
            if (ShopData != null)
            {
                tab = ShopData.GetMenuTab<MarketBuyTab>();
            }

            if (tab != null)
            {
                _marketItem = tab.GetMarketItem(type);

                if (_marketItem != null)
                {
                    // The fill bar's full size is the warehouse stack size scaled by the item's
                    // market stack factor, e.g. 100 * 1.5 = 150. Without a market tab or item, the
                    // plain stack size is used.
                    _maxStackSize = Mathf.RoundToInt(Account.Instance.WarehouseStackSize.Property * _marketItem.MaxStackSize);
                }
                else
                {
                    _maxStackSize = Account.Instance.WarehouseStackSize.Property;
                }
            }
            else
            {
                _maxStackSize = Account.Instance.WarehouseStackSize.Property;
            }

            CalcfillAmount(totalInventory);

            // OnValueChanged is called directly because setting a Slider to the value it already
            // holds does not raise onValueChanged.
            DeliverSlider.value = 0f;
            OnValueChanged(DeliverSlider.value);

            if (TitleText != null)
            {
                TitleText.text = title;
            }

            if (Database.Instance != null)
            {
                ItemImage.sprite = Database.Instance.GetItem(type).Icon;
            }

            gameObject.SetActive(true);
        }

        public void TreasurePopup(TreasureID treasureID)
        {
            if (TransferGoodsPanel != null)
            {
                TransferGoodsPanel.SetActive(false);
            }

            if (TreasureRequirementPanel != null)
            {
                TreasureRequirementPanel.SetActive(true);
            }
           
            // Clears the cancel callback, so closing this popup does not run one left from an
            // earlier goods popup.
            _onCancel = null;

            gameObject.SetActive(true);
        }
        
        protected virtual void Awake()
        {
            for (int i = 0; i < CloseButtons.Length; i++)
            {
                CloseButtons[i].onClick.AddListener(OnClickClose);
            }
            
            DeliverButton.onClick.AddListener(OnClickDeliver);
            DeliverSlider.onValueChanged.AddListener(OnValueChanged);
        }

        /// <summary>
        /// Disabling by any means drops both callbacks, so a hidden popup cannot later deliver or
        /// cancel with stale ones.
        /// </summary>
        protected virtual void OnDisable()
        {
            _onDeliver = null;
            _onCancel = null;
            gameObject.SetActive(false);
        }

        protected void OnValueChanged(float value)
        {
            // Example: slider 0.5 with _maxAmount 20 moves 10. With 40 in inventory, 30 remain,
            // and a stack size of 150 fills the bar to 0.2.
            int moveAmount = Mathf.RoundToInt(value * _maxAmount);

            if (DeliverAmountText != null)
            {
                DeliverAmountText.text = "<size=30>x</size> " + moveAmount;
            }

            int amount = _totalInventory - moveAmount;

            if (AmountText != null)
            {
                AmountText.text = amount.ToString();
            }

            CalcfillAmount(amount);

            // Delivery is only possible once at least one unit is selected.
            DeliverButton.Interactable = moveAmount > 0;
        }

        protected void CalcfillAmount(int value)
        {
            if (AmountImage != null)
            {
                // A zero amount gives an empty bar directly.
                AmountImage.fillAmount = value == 0 ? 0f : (float)value / (float)_maxStackSize;
            }
        }

        protected virtual void OnClickClose()
        {
            if (_onCancel != null)
            {
                _onCancel();
            }
            CloseWindow();
        }

        protected virtual void OnClickDeliver()
        {
            var inventoryItem = new InventoryItem();
            // Uses the same rounding as the label, with the slider value clamped to 0..1.
            inventoryItem.Amount = Mathf.RoundToInt(_maxAmount * Mathf.Clamp01(DeliverSlider.value));
            inventoryItem.Type = _itemType;

            if (_onDeliver != null)
            {
                _onDeliver(inventoryItem);
            }

            // The window closes directly, so the cancel callback does not run after a delivery.
            CloseWindow();
        }

        protected void CloseWindow()
        {
            _onDeliver = null;
            _onCancel = null;
            gameObject.SetActive(false);
        }
    }
}
