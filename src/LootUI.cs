/*
 * Holds the icon, amount text and quest-requirement object for one loot entry.
 */
using UnityEngine.UI;
using UnityEngine;

public class LootUI : MonoBehaviour
{
    public Image Icon;
    public Text Amount;

    public GameObject QuestRequirement;
}
