/*
 * Drives one resource entry in a hub UI. SetGoodsIcon takes the icon from the database, SetAmount
 * writes a have/need count and turns it red when short, and SetActive switches between an
 * interactive state and a checkmarked one. IsTreasure records which icon overload was called last.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;

public class HubResourceItem : MonoBehaviour
{
    public GameObject Checkmark;
    public Text AmountText;
    public Image ItemIcon;
    public UIButton Button;
    public GameObject Frame;

    //a bool whether it is a treasure or not
    public bool IsTreasure = false;

    /// <summary>
    /// True shows the frame and makes the button interactive; false disables the button, hides the
    /// frame and shows the checkmark. Any part that is not assigned is skipped.
    /// </summary>
    public void SetActive(bool value)
    {
        if (Checkmark != null)
        {
            Checkmark.SetActive(!value);
        }
        if (Button != null)
        {
            Button.Interactable = value;
        }
        if (Frame != null)
        {
            Frame.SetActive(value);
        }
    }

    public void SetAmount(int current, int total)
    {
        string text = current.ToString();
        // Short counts get rich-text colour. Current 3 and total 5 give "<color=red>3</color>/5",
        // while 5 of 5 or 6 of 5 stay plain.
        if (current < total)
        {
            text = "<color=red>" + text + "</color>";
        }

        if (AmountText != null)
        {
            AmountText.text = text + "/" + total.ToString();
        }
    }

    public void SetGoodsIcon(ItemType itemType)
    {
        IsTreasure = false;
        if (Singleton<Database>.Instance != null)
        {
            ItemIcon.sprite = Singleton<Database>.Instance.GetItem(itemType).Icon;
        }
    }

    public void SetGoodsIcon(TreasureID treasureID, bool collected = false)
    {
        IsTreasure = true;
        TreasureData  treasureData = null;
        if (Singleton<Database>.Instance != null)
        {
            treasureData = Singleton<Database>.Instance.GetTreasureQuest(treasureID).TreasureData;
        }
        if (treasureData != null)
        {
            // Collected treasures show the reward sprite and others the hidden one; nothing
            // changes if no treasure data was found.
            if (collected)
            {
                ItemIcon.sprite = treasureData.RewardSprite;
            }
            else
            {
                ItemIcon.sprite = treasureData.HiddenSprite;
            }
        }
    }
}
