/*
 * Holds two HUD behaviours. Targetting raycasts through the screen centre each physics step to
 * lock onto the root object of whatever on TargetLayer lies within 750 units, draws a coloured
 * health panel above it in LateUpdate, releases the lock when the target dies, leaves range or
 * drifts too far from the centre, and answers event callbacks asking for the crosshair position or
 * the current target. TreasureFinishUI, on enable, builds the treasure reward screen, credits the
 * gold reward and inventory items, and reveals the reward cards one by one through a coroutine.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.Audio;

public class Targetting : MonoBehaviour
{
    public LayerMask TargetLayer;
    public RectTransform AimCrosshair;
    /// <summary>
    /// Screen point just above the locked target; LateUpdate measures the centre's distance from it
    /// to decide when the lock breaks.
    /// </summary>
    private Vector3 PreviousAimCrosshairPos;

    public RectTransform Center;
    public RectTransform TargetHealth;
    public Image HealthBar;
    public Text Name;

    private Transform curTarget;
    private Health curHealth;
    private Camera mainCam;
    private float targetHealthOffset = 20;
    private float distance;
    /// <summary>
    /// Used both as the raycast length and, squared, as the release distance in LateUpdate.
    /// </summary>
    private float lockonRange = 750;
    private Image aim;
    /// <summary>
    /// Set only when a new root has an Enemy component, otherwise kept from before; a zero value
    /// becomes 25.
    /// </summary>
    private float targetSize;

    void OnEnable()
    {
        EventManager.OnRequestTargettingLocation += EventManager_OnRequestTargettingLocation;
        EventManager.OnRequestTarget += EventManager_OnRequestTarget;
        TargetHealth.gameObject.SetActive(false);
        PreviousAimCrosshairPos = AimCrosshair.transform.position;
    }

    void OnDisable()
    {
        EventManager.OnRequestTargettingLocation -= EventManager_OnRequestTargettingLocation;
        EventManager.OnRequestTarget -= EventManager_OnRequestTarget;
    }

    void Start()
    {
        mainCam = Camera.main;
        aim = AimCrosshair.GetComponent<Image>();
    }

    void EventManager_OnRequestTargettingLocation(Action<Vector2> callback)
    {
        callback(AimCrosshair.transform.position);
    }

    void EventManager_OnRequestTarget(Action<Transform> callback)
    {
        callback(curTarget);
    }

    void FixedUpdate()
    {
        RaycastHit hit;
        Ray ray = mainCam.ScreenPointToRay(Center.transform.position);

        // A miss changes nothing here; the lock is only released by the checks in LateUpdate.
        if (Physics.Raycast(ray, out hit, lockonRange, TargetLayer))
        {
            // Work is done only when the hit root differs, so a held target is not re-announced
            // each step.
            if (curTarget != hit.collider.transform.root)
            {
                curTarget = hit.collider.transform.root;
                Enemy enemy = curTarget.GetComponent<Enemy>();

                if (enemy != null)
                {
                    targetSize = enemy.ShipSize;
                    if (enemy.Data != null)
                    {
                        Name.gameObject.SetActive(true);
                        Name.text = enemy.Data.UIFriendlyName;
                    }
                    else
                    {
                        Name.gameObject.SetActive(false);
                    }
                }

                if (targetSize == 0)
                    targetSize = 25;

                curHealth = curTarget.GetComponent<Health>();
                TargetHealth.gameObject.SetActive(true);
                // Colour follows the layer of the hit collider, not the root: green for the Ally
                // layer, red otherwise.
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ally"))
                {
                    aim.color = Color.green;
                    HealthBar.color = Color.green;
                }
                else
                {
                    aim.color = Color.red;
                    HealthBar.color = Color.red;
                }

                EventManager.TargetChanged(curTarget);
            }
            // Updated on every hit, so LateUpdate scales with the latest distance; after a miss
            // the last value remains.
            distance = hit.distance;
        }
    }

    void ResetTarget()
    {
        curTarget = null;
        curHealth = null;
        TargetHealth.gameObject.SetActive(false);
        // Resetting the drift reference to the centre makes the first drift test after a new lock
        // measure zero.
        AimCrosshair.position = Center.position;
        PreviousAimCrosshairPos = AimCrosshair.position;
        aim.color = Color.white;
        EventManager.TargetChanged(curTarget);
    }

    void LateUpdate()
    {
        if (curTarget != null && curHealth != null)
        {
            // Screen-space scale that grows as the target nears: 750 / distance, so 150 units
            // gives 5.
            float targetsize = (1 / distance * 750);

            // Drift example: targetSize 25 and targetsize 5 give a limit of 120 * 25 * 5 = 15000
            // squared pixels, about 122 pixels between the centre and the point above the target.
            if (!curHealth.IsAlive() ||
                ((PreviousAimCrosshairPos - Center.position).sqrMagnitude / targetsize > 120 * targetSize) ||
                (curTarget.position - mainCam.transform.position).sqrMagnitude > lockonRange * lockonRange)
            {
                ResetTarget();
                return;
            }

            Vector3 pos = mainCam.WorldToScreenPoint(curTarget.position);
            // At targetsize 5 the panel sits 20 + 50 = 70 pixels above the target's screen point.
            TargetHealth.position = new Vector3(pos.x, pos.y + targetHealthOffset + (targetsize * 10), 0);
            HealthBar.fillAmount = curHealth.CurrentHealth / curHealth.StartHealth;
            
            // Stored 5 * targetsize above the target for the next drift test, 25 pixels in the
            // example.
            PreviousAimCrosshairPos = new Vector3(pos.x, pos.y + (targetsize * 5), 0);
        }
        else if (curTarget != null || curHealth != null || TargetHealth.gameObject.activeInHierarchy)
        {
            ResetTarget();
        }
    }
}

public class TreasureFinishUI : MonoBehaviour
{
    public Text ItemRequirementText;
    public InventorySlot[] Items;

    int rewardCount;

    public AudioClip GoldCardSound;
    public AudioClip ProduceCardSound;

	void OnEnable ()
    {
        string requirementText = I2.Loc.ScriptLocalization.Get("Treasure/Requirement");
        string shop = string.Empty;

        // An ID with no case leaves the shop name empty in the text.
        switch (PlayerData.CurrentTreasureID)
        {
            case TreasureID.Treasure_1:
                shop = I2.Loc.ScriptLocalization.Get("General/Blacksmith");
                break;
            case TreasureID.Treasure_2:
                shop = I2.Loc.ScriptLocalization.Get("General/Atelier");
                break;
            case TreasureID.Treasure_3:
                shop = I2.Loc.ScriptLocalization.Get("General/Market");
                break;
            case TreasureID.Treasure_4:
                shop = I2.Loc.ScriptLocalization.Get("General/Headquarters");
                break;
            case TreasureID.Treasure_5:
                shop = I2.Loc.ScriptLocalization.Get("General/Warehouse");
                break;
            case TreasureID.Treasure_6:
                shop = I2.Loc.ScriptLocalization.Get("General/Tavern");
                break;
            case TreasureID.Treasure_7:
                shop = I2.Loc.ScriptLocalization.Get("General/Shipyard");
                break;
            case TreasureID.Treasure_8:
                shop = I2.Loc.ScriptLocalization.Get("Treasure/SailUpgrade");
                break;
            case TreasureID.Treasure_9:
                shop = I2.Loc.ScriptLocalization.Get("Treasure/CannonUpgrade");
                break;
            case TreasureID.Treasure_10:
                shop = I2.Loc.ScriptLocalization.Get("Treasure/Hangman");
                break;
        }

        requirementText = requirementText.Replace("[SHOPNAME]", shop);

        ItemRequirementText.text = requirementText;

        // Order matters: the treasure data is looked up by CurrentTreasureID before it is reset to
        // None below.
        TreasureData treasureData = Singleton<Database>.Instance.TreasureQuests[(int)PlayerData.CurrentTreasureID].TreasureData;
        // The reward with Type None is treated as gold; its Amount is credited to hard currency,
        // or 0 when there is none.
        InventoryItem gold = System.Array.Find(treasureData.Rewards, x => x.Type == ItemType.None);

        int startMoney = gold != null ? (int)gold.Amount : 0;
        Singleton<Account>.Instance.HardCurrency += startMoney;

        Items[0].SetGoldReward(gold);

        int count = treasureData.Rewards.Length;
        for (int i = 0; i < count; i++)
        {
            InventoryItem item = treasureData.Rewards[i];

            // Slots share the reward array's index, so slot 0 keeps the gold card when gold is
            // listed first.
            if (item.Type == ItemType.None)
                continue;

            if (i >= Items.Length)
            {
                Debug.LogError("Not enough slots to show all rewards!");
                break;
            }

            Items[i].Initialize(item);
        }

        // Counts every reward, gold included; ShowRewards reveals that many slots starting at 0.
        rewardCount = count;

        StartCoroutine("ShowRewards");

        PlayerData.CurrentTreasureID = TreasureID.None;

        List<InventoryItem> items = new List<InventoryItem>();
        for (int i = 0; i < treasureData.Rewards.Length; i++)
        {
            InventoryItem item = treasureData.Rewards[i];

            if (item.Type == ItemType.None)
                continue;

            int overflow;
            // overflow comes back from the space check; the full item is still added on the next
            // line.
            Singleton<Account>.Instance.InventoryHasSpace(InventoryType.ShipInventory, item.Type, (int)item.Amount, out overflow);

            Singleton<Account>.Instance.AddInventoryItem(InventoryType.ShipInventory, item);

            // Amount minus overflow is collected when positive: amount 10 with overflow 3 adds 7,
            // overflow 10 adds nothing. The list then goes to DropInventoryOnDeath with false.
            if (overflow < item.Amount)
            {
                items.Add(new InventoryItem(item.Type, item.Amount - overflow));
            }
        }

        Singleton<Account>.Instance.DropInventoryOnDeath(items, false);
    }

    IEnumerator ShowRewards()
    {
        // The first card appears after 3.5 s, then one every 0.3 s, so four rewards end at 4.4 s.
        WaitForSeconds wfs = new WaitForSeconds(3.5f);
        yield return wfs;

        wfs = new WaitForSeconds(0.3f);

        for (int i = 0; i < rewardCount; i++)
        {
            Items[i].gameObject.SetActive(true);
            // Slot 0 plays the gold sound and the rest the produce sound, each with a random
            // factor between 0.8 and 1.2.
            Singleton<AudioManager>.Instance.PlayOneShot((i == 0 ? GoldCardSound : ProduceCardSound), 1.0f, SoundType.UI, UnityEngine.Random.Range(0.8f, 1.2f));

            yield return wfs;
        }
    }
}
