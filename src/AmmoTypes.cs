/*
 * Keeps the ammo selector in step with the ship's ammo counts and routes the fire button to
 * EventManager.FireInput. Start wires each slot button and asks EventManager for the starting
 * amounts, which arrive per type in SetAmmoAmount; OnAmmoUsed events lower the counts afterwards.
 * Picking a slot copies its type and icon onto MainFireButton and announces the change, and a slot
 * that runs dry falls back to the Cannonball slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WelbeVel.UI;

public class AmmoTypes : MonoBehaviour
{
    public Ammo MainFireButton;
    [Space]
    public Color NormalColor = Color.white;
    public Color EmptyColor = Color.red;
    public List<Ammo> AmmoSlots = new List<Ammo>();

    [System.Serializable]
    public class Ammo
    {
        public ProjectileType Type;
        public UIButton Button;
        public GameObject AmountObject;
        public Image Icon;
        public Text Label;
        [HideInInspector]
        public int Amount;
    }

    void OnEnable()
    {
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        MainFireButton.Button.onClick.AddListener(OnFireButton);
    }

    void OnDisable()
    {
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        MainFireButton.Button.onClick.RemoveListener(OnFireButton);
    }

    void Start()
    {
        for (int i = 0; i < AmmoSlots.Count; i++)
        {
            // Copying the loop counter gives each listener its own index; capturing i directly
            // would leave every lambda seeing the final value of i.
            int index = i;
            AmmoSlots[i].Button.onClick.AddListener(() => OnClick(index));
        }

        RequestAmmoAmounts();
    }

    public void RequestAmmoAmounts()
    {
        EventManager.RequestAmmoAmounts(SetAmmoAmount);
    }

    void EventManager_OnAmmoUsed(ProjectileType type, int amount)
    {
        var slot = AmmoSlots.Find(x => x.Type == type);
        if (slot != null)
        {
            // Remove one Fireball or Chain
            if (type == ProjectileType.Fireball || type == ProjectileType.Chain)
            {
                // Fireball and Chain drop by exactly one per event, ignoring the reported amount;
                // other types drop by the amount. Both are clamped at 0, so 3 minus an amount of 5
                // gives 0.
                slot.Amount = Mathf.Max(slot.Amount - 1, 0);
            }
            else
            {
                slot.Amount = Mathf.Max(slot.Amount - amount, 0);
            }

            // Switch from set ammo to default if out of ammo
            if (slot.Amount <= 0)
            {
                int cannonBallIndex = AmmoSlots.FindIndex(a => a.Type == ProjectileType.Cannonball);
                // With no Cannonball slot the selection stays on the empty slot.
                if (cannonBallIndex != -1)
                    OnClick(cannonBallIndex);
            }
            SetLabels(slot);
        }
    }

    void SetAmmoAmount(ProjectileType type, int amount)
    {
        var slot = AmmoSlots.Find(x => x.Type == type);
        if (slot != null)
        {
            slot.Amount = amount;
            SetLabels(slot);
        }
    }
    
    void SetLabels(Ammo slot)
    {
        // amount type -1 == infinity
        if (slot.Amount != -1)
        {
            slot.Label.text = slot.Amount.ToString();
            // An empty slot shows its zero in EmptyColor.
            slot.Label.color = slot.Amount == 0 ? EmptyColor : NormalColor;
        }
        else
        {
            // The label text keeps whatever it showed before.
            slot.AmountObject.SetActive(false);
        }
    }
    
    void OnClick(int index)
    {
        var slot = AmmoSlots[index];

        // Special weapons
        if (slot.Type == ProjectileType.MortarBall)
        {
            // Fires the special weapon at once; the red tint is undone by a later click on any
            // other slot, which whitens the Image at list position 4.
            EventManager.UseSpecialWeapon(ProjectileType.MortarBall);
            slot.Button.gameObject.GetComponent<Image>().color = Color.red;
           
        }
        else
        {
           AmmoSlots[4].Button.gameObject.GetComponent<Image>().color = Color.white;
        }
        
        if (slot == null)
        {
            Debug.LogError("Ammo slots gone wrong");
            return;
        }

        // Empty slots other than MortarBall and Cannonball are ignored, so a zero count never
        // becomes the fire type; Cannonball stays selectable at any count.
        if (slot.Type != ProjectileType.MortarBall && slot.Amount == 0 && slot.Type != ProjectileType.Cannonball)
            return;

        MainFireButton.Type = slot.Type;
        MainFireButton.Icon.sprite = slot.Icon.sprite;
        // Listeners learn the new fire type here; OnFireButton itself only signals FireInput.
        EventManager.AmmoTypeChanged(slot.Type);
    }
        
	public void OnFireButton()
    {
        EventManager.FireInput();
    }
    
}
