/*
 * A ScriptableObject asset, created from the ItemData menu entry, that holds a list of item
 * definitions. Each Item carries a flag and a boost value per stat, plus name, description, tier,
 * type, icon and ID.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "Data", menuName = "ItemData", order = 1)]
[System.Serializable]
public class ItemObject : ScriptableObject
{
    public System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item>();

    [System.Serializable]
    public class Item
    {
        public bool hull;
        public bool damage;
        public bool speed;
        public bool crew;
        public bool cargo;
        [Space (10)]
        public string itemName;
        public string description;
        public int hullBoost;
        public int damageBoost;
        public int speedBoost;
        public int crewBoost;
        public int cargoBoost;
        [Space(5)]
        public int tier;
        public Items itemType;
        public Image icon;
        public int ID;

    }
}
