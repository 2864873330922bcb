using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;
/// <summary>
/// Generates various loots and ads them to the world as well as opening the loot window.
/// </summary>
public class Looting : MonoBehaviour
{
    /// <summary>
    /// Contains the inventory of the currently selected player ship.
    /// </summary>
    public Inventory ShipInventory;

    /// <summary>
    /// Contains the inventory of killed enemies.
    /// </summary>
    public Inventory EnemyInventory;

    /// <summary>
    /// Contains the menu window for loot.
    /// </summary>
    public GameObject Window;

    /// <summary>
    /// Handled treasure event.
    /// </summary>
    private bool treasureHandled
    {
        // Read-once flag: the first read returns false, and every read after returns true.
        get
        {
            bool th = this.th;
            this.th = true;
            return th;
        }
    }

    [MenuName]
    [Header("TreasureMenu")]
    public string OpenTreasureMenu;

    /// <summary>
    /// Items remaining in the enemy loot.
    /// </summary>
    private InventoryItem[] remainingItems;

    /// <summary>
    /// Contains the power up that was triggered contains as bonus loot.
    /// </summary>
    private InventoryItem bonusLoot;

    /// <summary>
    /// Did player claim his bonus loot?
    /// </summary>
    private bool bonusClaimed;

    /// <summary>
    /// Amount of enemies.
    /// </summary>
    private int enemyAmount;

    private bool th;

    private bool inventoryInitialized = false;

    /// <summary>
    /// Called when loot screen event is raised.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnShowLoot += EventManager_OnShowLoot;
        EventManager.OnHideTreasure += EventManager_OnHideTreasure;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;

        MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
    }

    /// <summary>
    /// Called when loot screen event is raised.
    /// </summary>
    private void OnDisable()
    {
        EventManager.OnShowLoot -= EventManager_OnShowLoot;
        EventManager.OnHideTreasure -= EventManager_OnHideTreasure;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;

        MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
    }

    /// <summary>
    /// On awake.
    /// </summary>
    private void Awake()
    {
        // Bonus loot from PlayerData is taken by this instance and cleared there, so it is only
        // used once.
        if (PlayerData.BonusLoot != null) // If reward loot is available we'll pick it up
        {
            bonusLoot = PlayerData.BonusLoot;
        }
        PlayerData.BonusLoot = null;

        // With no bonus loot there is nothing to claim, so it counts as claimed.
        bonusClaimed = bonusLoot == null;

        EventManager.OnRequestObtainedLoot += GetObtainedLoot;
    }

    private void OnDestroy()
    {
        EventManager.OnRequestObtainedLoot -= GetObtainedLoot;
    }

    /// <summary>
    /// <para>
    /// Counts amount of enemies.
    /// </para>
    /// </summary>
    /// <param name="enemy"></param>
    private void EventManager_OnRegisterEnemy(Transform enemy)
    {
        enemyAmount++;
    }

    /// <summary>
    /// <para>
    /// Handles enemy loss.
    /// </para>
    /// </summary>
    /// <param name="enemy"></param>
    private void EventManager_OnEnemyKilled(Transform enemy)
    {
        // Loot is built only when the last registered enemy dies. Any kill with no matching
        // register makes the count go negative.
        enemyAmount--;
        if (enemyAmount > 0) return; // still enemies alive exit

        // One extra slot is kept for the bonus item. The cargo is copied, so the enemy's array is
        // left unchanged.
        remainingItems = new InventoryItem[PlayerData.CurrentEnemy.Cargo.Length + (bonusLoot != null ? 1 : 0)];
        System.Array.Copy(PlayerData.CurrentEnemy.Cargo, remainingItems, PlayerData.CurrentEnemy.Cargo.Length);
        if (!bonusClaimed && bonusLoot != null)
        {
            remainingItems[remainingItems.Length - 1] = bonusLoot;
            bonusClaimed = true;
        }
    }

    /// <summary>
    /// Opens the loot window.
    /// </summary>
    private void EventManager_OnShowLoot()
    {
        // The treasure roll happens once per mission. After it, this only opens the normal loot
        // window.
        if (!GameManager.Instance.TreasureHandled)
        {
            bool isNeptune = GameManager.Instance.Player.GetComponent<Player>().PlayerShipData.ShipClass == ShipClass.Neptune;
            bool isTreasure;
            if (isNeptune)
            {
                // Neptune ships get a 1 in 2 chance, or a chest is forced once the counter reaches
                // 1. Other ships get a 1 in 3 chance, forced when the counter reaches 2.
                isTreasure = UnityEngine.Random.Range(0, 2) == 0 || (SecurePlayerPrefs.GetInt("ChestCounter", 0) == 1);
            }
            else
            {
                isTreasure = UnityEngine.Random.Range(0, 3) == 0 || (SecurePlayerPrefs.GetInt("ChestCounter", 0) == 2);
            }
            if (isTreasure)
            {
                // Returns before marking the treasure handled; the loot opens later through the
                // hide treasure event.
                MenuManager.Instance.OpenMenu(OpenTreasureMenu);
                SecurePlayerPrefs.SetInt("ChestCounter", 0);
                return;
            }
            else
            {
                SecurePlayerPrefs.SetInt("ChestCounter", SecurePlayerPrefs.GetInt("ChestCounter", 0) + 1);
            }
        }

        GameManager.Instance.TreasureHandled = true; // Make treasure event handled
        ShowLoot();
    }

    private void ShowLoot()
    {
        // The inventories are filled only once, so reopening the window keeps what the player has
        // already moved.
        if (!inventoryInitialized)
        {
            ShipInventory.Initialize(new List<InventoryItem>(Account.Instance.ShipInventory.Property).ToArray()); // Get player ship inventory
            EnemyInventory.Initialize(remainingItems); // Initialize enemy inventory with latest items
            inventoryInitialized = true;
        }
        Window.SetActive(true);
        // The game is paused while the loot window is open; Close sets the time scale back to 1.
        EventManager.ChangeTimeScale(0f);
    }

    public void CloseLoot()
    {
        if (MenuManager.Instance.CurrentMenu != null)
        {
            // If another menu is on top, it is closed first, and then the loot menu under it is
            // closed too.
            if (MenuManager.Instance.CurrentMenu.Name != "Loot")
            {
                MenuManager.Instance.CloseCurrentMenu();
            }

            if (MenuManager.Instance.CurrentMenu != null && MenuManager.Instance.CurrentMenu.Name == "Loot")
            {
                MenuManager.Instance.CloseCurrentMenu();
            }
        }

        Close();
    }

    /// <summary>
    /// Show the loot.
    /// </summary>
    private void EventManager_OnHideTreasure()
    {
        ShowLoot();
    }

    /// <summary>
    /// Asks loot screen for the latest loot.
    /// </summary>
    /// <returns></returns>
    private InventoryItem[] GetObtainedLoot()
    {
        // Obtained loot is all cargo plus bonus, minus whatever is still left in the enemy
        // inventory. For example, with 5 of an item in cargo and 2 left behind, 3 were taken.
        int remainingItemsCount = remainingItems != null ? remainingItems.Length : 0;
        List<InventoryItem> playerInventory = new List<InventoryItem>(PlayerData.CurrentEnemy.Cargo);
        if (bonusLoot != null)
        {
            playerInventory.Add(bonusLoot);
        }

        for (int i = 0; i < remainingItemsCount; i++)
        {
            InventoryItem remainingItem = remainingItems[i];
            InventoryBehaviour.DeductInventoryItem(playerInventory, remainingItem.Type, (int)remainingItem.Amount);
        }
        return playerInventory.ToArray();
    }

    /// <summary>
    /// Hides the loot window and destroys the loot when no items remain.
    /// </summary>
    public void Close()
    {
        if (EnemyInventory != null && EnemyInventory.GetItems != null)
        {
            // The leftover items come from the enemy inventory at closing time, so the drop pile
            // at mission end matches them.
            remainingItems = EnemyInventory.GetItems.ToArray();
        }

        // When nothing is left, or no loot was ever built, the loot object in the world is
        // destroyed.
        if (remainingItems == null || (remainingItems != null && remainingItems.Length == 0))
        {
            GameObject.FindObjectOfType<GameManager>().DestroyLoot();
        }

        if (Window != null)
        {
            Window.SetActive(false);
        }

        EventManager.ChangeTimeScale(1);
    }

    ///<summary>
    ///Create a drop pile on mission completion.
    /// </summary>
    private void MissionEvents_OnMissionComplete()
    {
        Debug.Log("Drop pile");
        // Items left unlooted at mission end go into the drop pile.
        if (remainingItems != null && remainingItems.Length > 0)
        {
            Account.Instance.DropInventoryOnDeath(new List<InventoryItem>(remainingItems));
        }
    }
}
