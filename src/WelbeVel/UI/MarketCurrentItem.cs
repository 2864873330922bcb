/*
 * Quantity picker for one market item: it keeps a chosen amount between 0 and the room left
 * (_maxAmount minus _ownedAmount), shows owned plus chosen against the max and the total price,
 * and reports each change as a delta through OnChange. Plus and minus step by one on press;
 * holding them keeps stepping from Update after a short delay. Add-all and remove-all jump to
 * either bound.
 */
namespace WelbeVel.UI {
  using UnityEngine;
  using UnityEngine.UI;
  using DG.Tweening;

  using System;

  using WelbeVel;
  using WelbeVel.Serialize;
  using WelbeVel.Hub;

  using I2.Loc;

  public class MarketCurrentItem : MonoBehaviour {

    public Text NameText;
    public Text OwendText;
    public Text TotalText;
    public Text AmountText;

    [Space]
    public UIButton AddAll;
    public UIButton RemoveAll;

    public UIButton AddButton;
    public UIButton SubtractButton;

    [Space]
    public Image IconImage;
    public DOTweenAnimation IconAnimation;

    /// <summary>
    /// Receives the signed change actually applied after clamping, not the requested one, plus the
    /// item type.
    /// </summary>
    public Action<int, ItemType> OnChange;

    public ItemType ItemType { get; set; }
    protected int _maxAmount = 0;
    protected int _itemPrice = 0;
    protected int _ownedAmount = 0;
    public int Amount { 
      get { return _amount;}
      set { SetCurrentAmount(value);}
    }
    protected int _addAmount = 0;
    protected int _amount = 0;

    protected float _speed = 0;

    protected void Awake () {
      if (AddButton != null) {
        // A press adds one at once; Update repeats the step while the button is held.
        AddButton.onDown.AddListener(() => {
          _addAmount = 1;
          AddAmount(1);
        });

        AddButton.onUp.AddListener(() => {
          _addAmount = 0;
        });
      }
      if (SubtractButton != null) {
        SubtractButton.onDown.AddListener(() => {
          _addAmount = -1;
          AddAmount(-1);
        });

        SubtractButton.onUp.AddListener(() => {
          _addAmount = 0;
        });
      }

      if (AddAll != null) 
      {
        AddAll.onClick.AddListener(OnAddAll);               
      }

      if (RemoveAll != null) 
      {
        RemoveAll.onClick.AddListener(() => {
          AddAmount(-Amount);
        });      
      }
    }
    protected virtual void OnAddAll () {
      // Sets the amount to the room left, e.g. max 20, owned 5, chosen 3 adds 12 to reach 15.
      AddAmount(_maxAmount - Amount - _ownedAmount);
    }
    public virtual void Update () {

      // Ends the hold repeat once the next step would cross either bound.
      if (_addAmount + Amount < 0 || _addAmount + Amount > _maxAmount - _ownedAmount) {
        _addAmount = 0;
      }

      if (_addAmount != 0) {
        // _speed reaches 1 after two seconds held; RoundToInt gives 0 below 0.5, so repeats begin
        // after about one second, then one per frame.
        _speed += Time.deltaTime * 0.5f;        
        _speed = Mathf.Clamp01(_speed);

        AddAmount(Mathf.RoundToInt(_addAmount * _speed));
      } else {
        _speed = 0; 
      }
    }

    public void SetCurrentAmount (int value) {

      _amount = value;

      if (AmountText != null)
        AmountText.text = value.ToString();

      UpdateAmountText();
      SetButtonState();

      // Chosen amount times the price set by SetPrice, e.g. 3 at 25 shows 75.
      if (TotalText != null) TotalText.text = (value * _itemPrice).ToString();
    }

    public void SetOwnedAmount (int value) {
      _ownedAmount = value;

      UpdateAmountText();
      SetButtonState();
    }

    public void SetMaxAmount (int value) {
      _maxAmount = value;

      UpdateAmountText();
      SetButtonState();
    }

    public void SetIcon (Sprite icon) {
      if (IconImage != null) IconImage.sprite = icon;

      if (IconAnimation != null)
        IconAnimation.DORestart(false);
    }

    public void SetPrice (int value) {
      _itemPrice = value;
    }

    public void UpdateAmountText () {

      string stringLabel = ScriptLocalization.Get("Market/Owned");

      if (OwendText != null)
        OwendText.text = stringLabel +" "+(_ownedAmount + Amount).ToString()+"/"+_maxAmount.ToString()+string.Empty;
    }

    public void SetName (ItemType value) {
      if (NameText != null)
        NameText.text = ScriptLocalization.Get("Resources/" + value.ToString());
    }
    public void SetName (string value) {
      if (NameText != null)
        NameText.text = value;
    }

    public void AddAmount (int value) {
      int previous = Amount;
      // Clamped to between 0 and the room left, so the setter only gets a legal value through this
      // path.
      Amount = Mathf.Clamp(Amount + value, 0, _maxAmount-_ownedAmount);

      if (OnChange != null) {
        OnChange(Amount - previous, ItemType);
      }
    }

    protected void SetButtonState () {
      if (SubtractButton != null)
        SubtractButton.Interactable = _amount > 0;

      if (AddButton != null)
        AddButton.Interactable = _amount < (_maxAmount - _ownedAmount);

      if (AddAll != null)
        AddAll.Interactable = _amount < (_maxAmount - _ownedAmount);

      if (RemoveAll != null)
        RemoveAll.Interactable = _amount > 0;
    }
  }
}
