/*
 * Shows the name and flag of the ship selected in the garage menu, refreshing on each selection
 * change and once in Start so the labels are filled before any change.
 */
using UnityEngine;
using WelbeVel.Garage;
using UnityEngine.UI;

public class CurrentShipUI : MonoBehaviour
{
    public Text NameText;
    public Text ClassText;
    public GarageMenu GarageMenu;
    public Image Flag;
    
    public void Start()
    {
        GarageMenu.OnItemChanged += OnItemChanged;
        OnItemChanged();
    }

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetItem(GarageMenu.CurrentItem.Data);
        }
    }
    
    private void SetItem(ShipDataObject data)
    {
        if (NameText != null)
        {
            NameText.text = data.UIFriendlyName;
        }

        if (Flag != null)
        {
            Flag.sprite = data.UIFlag;
        }
    }
}
