using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;
using WelbeVel.Analytics;

namespace MissionMap
{
    public class EngageCombatUI : MonoBehaviour
    {
        /// <summary> This event is triggered when the player click's the battle button.</summary>
        public EventManager.Event OnEngageCombat;
        /// <summary> This event is triggered when the player click's the exit button.</summary>
        public EventManager.Event OnEscapeCombat;

        [SerializeField]
        private Sprite spriteHidden;
        [SerializeField]
        private Sprite spriteBonusLoot;
        
        [SerializeField]
        private UIButton WatchAdToEscapeButton;     // button to watch an ad to escape for free
        [SerializeField]
        private UIButton EscapeButton;              // button to escape for free
        [SerializeField]
        private UIButton BattleButton;              // initiate combat button
        [SerializeField]
        private UIButton UnlockLootButton;          // button to get bonus loot

        [SerializeField]
        private GameObject UnlockLootDisabled;      // item to display if button is disabled

        [SerializeField]
        private GameObject[] UnlockLootGlow;        // buttons to glow (used for tutorial)

        [SerializeField]
        private Text ShipNameText;
        [SerializeField]
        private Text ShipLevelText;
        [SerializeField]
        private Text CrewCountText;
        [SerializeField]
        private Text BonusAmount;           // bonus loot amount

        [SerializeField]
        private Image FactionIcon;
        [SerializeField]
        private Image CrewSlider;
        [SerializeField]
        private Image UnlockedLootIcon;     // bonus loot icon
        [SerializeField]
        private Image BonusGlow;            // bonus loot's glow icon

        [SerializeField]
        private Gradient CrewGradient;

        [SerializeField]
        private GameObject EngageCombatPanel;
        [SerializeField]
        private GameObject CombatInfo;
        [SerializeField]
        private GameObject LootPrefab;

        [SerializeField]
        private RectTransform LootContentParent;

        /// <summary>
        /// Loot slots are created once in Awake; cargo past this count is never shown.
        /// </summary>
        private const int MAX_LOOT_UI = 5;
        private bool lootUnlocked;
        private LootUI[] LootUI = new LootUI[MAX_LOOT_UI];          // the panels for the lot
        private Canvas canvas;

        [Space]
        public bool SkipCombat;

        /// <summary>
        /// Initialise loot panels and events
        /// </summary>
        private void Awake()
        {
            // Quest status is loaded before any loot is shown so quest items can be highlighted.
            QuestManager.Initialise(); // get the quest status in case item is required and needs to be highlighted
            PlayerData.BonusLoot = null;

            BattleButton.onClick.AddListener(OnBattleClick);
            EscapeButton.onClick.AddListener(OnEscapeClick);
            WatchAdToEscapeButton.onClick.AddListener(OnWatchAdToEscapeClick);
            UnlockLootButton.onClick.AddListener(OnUnlockLootClick);     

            // initalize intsances of the loot panels
            for (int i = 0; i < MAX_LOOT_UI; i++)
            {
                LootUI[i] = Instantiate(LootPrefab, LootContentParent, false).GetComponent<LootUI>();
            }
        }

        /// <summary>
        /// Starts the combat, displays the enemy ship's data and loot.
        /// </summary>
        /// <param name="ship">The enemy ship.</param>
        public void StartCombat(Transform ship)
        {
            // Clears bonus loot left over from an earlier encounter.
            ResetBonusLoot();

            EnemyShipData data = ship.root.GetComponent<MapShip>().ShipData;
            // get the ship level
            ShipLevelText.text = (data.Level + 1).ToString();
            // Maps a LevelBarAmount of 0..1 onto 0.1..1. Example: 0.5 gives 0.5 * 0.9 + 0.1 =
            // 0.55.
            CrewSlider.fillAmount = (data.LevelBarAmount * 0.9f) + 0.1f; // add 10% because bar is always at least 10% full
            // Update the combat UI
            CrewSlider.color = CrewGradient.Evaluate(data.LevelBarAmount);
            CrewCountText.text = data.CrewAmount.ToString();
            FactionIcon.sprite = Singleton<Database>.Instance.GetFaction(data.Faction).Icon;
            int shownLootCount = 0;
            // update the enemies ship loot
            for (int i = 0; i < LootUI.Length; i++) // for all of the loot slots
            {
                if (i < data.Cargo.Length && data.Cargo[i].Type != ItemType.None) // if the crew has a cargo slot and the item is not none
                {
                    // is an item required by a quest
                    var requiredByQuest = QuestManager.IsItemRequiredByQuest(data.Cargo[i].Type);
                    // set the items icon
                    if (shownLootCount !=0 && !requiredByQuest) // if the item is not the first and is not required by a quest then hide the icon
                    {
                        LootUI[i].Icon.sprite = spriteHidden;
                    }
                    else // if the first or required by a quest then display the icon
                    {
                        LootUI[i].Icon.sprite = Singleton<Database>.Instance.GetItem(data.Cargo[i].Type).Icon;
                    }
                    LootUI[i].Amount.text = data.Cargo[i].Amount.ToString(); // set text
                                                                             // set highlight
                    LootUI[i].QuestRequirement.SetActive(requiredByQuest);
                    // activate the item
                    LootUI[i].gameObject.SetActive(true);
                    shownLootCount++;
                }
                else // if there is no cargo data then hide the item ui
                {
                    LootUI[i].gameObject.SetActive(false);
                }
            }

            SetCanvasOrder(true);
            EngageCombatPanel.SetActive(true);
            CombatInfo.SetActive(true);
            UnlockLootButton.gameObject.SetActive(true);
            UnlockLootDisabled.SetActive(false);
            foreach (GameObject target in UnlockLootGlow)
            {
                if(target != null)
                {
                    target.SetActive(true);
                }
            }

            // reg escape
            EscapeHandler.Instance.Register(9, OnEscapeClick);
        }

        /// <summary>
        /// This is the callback when the battle button is clicked.
        /// This will start the combat.
        /// </summary>
        private void OnBattleClick()
        {
            // The skip path resolves the fight as a success on the spot and never unregisters
            // priority 9.
            if (SkipCombat)
            {
                PlayerData.CurrentEnemy.ResolveSuccessfulCombat(true);
                EngageCombatPanel.SetActive(false);
                CombatInfo.SetActive(false);
                SetCanvasOrder(false);
                MissionMapEvents.CloseMenu();
                return;
            }

            if (OnEngageCombat != null)
            {
                OnEngageCombat();
            }
            EscapeHandler.Instance.UnRegister(9);
        }

        /// <summary>
        /// This is the callback when the escape button is clicked.
        /// This closes the combat UI.
        /// </summary>
        private void OnEscapeClick()
        {
            ResetBonusLoot();
            SetCanvasOrder(false);
            EngageCombatPanel.SetActive(false);
            CombatInfo.SetActive(false);
            if (OnEscapeCombat != null)
            {
                OnEscapeCombat();
            }
            EscapeHandler.Instance.UnRegister(9);
        }

        private void OnWatchAdToEscapeClick()
        {
            // The free escape runs only when the ad handler calls back.
            VideoAdHandler.Instance.ShowRewardVideo(OnEscapeClick);
        }

        /// <summary>
        /// This is the callback when the bonus loot button is clicked.
        /// This shows a reward video and unlocks the loot afterwards.
        /// </summary>
        private void OnUnlockLootClick()
        {
            // The reward waits one real-time second, but AdFailedCallback runs straight away and
            // clears BonusLoot before the reward sets it again.
            VideoAdHandler.Instance.ShowRewardVideo(() => { doreward(UnlockLootCallback); AdFailedCallback(); });
            AnalyticsManager.CreateEvent("VideoRewards", "Watch Bonus Loot");
        }

        /// <summary>
        /// Real-time waiting keeps working while the time scale is zero.
        /// </summary>
        IEnumerator WaitASecond(System.Action callback)
        {
            yield return new WaitForSecondsRealtime(1);
            if (callback != null)
            {
                callback();
            }
        }

        void doreward(System.Action callback) {
            StartCoroutine(WaitASecond(callback));
        }

        /// <summary>
        /// This method will trigger after the user has watched an add to "unlock" the enemy's loot.
        /// The loot unlocked will depend upon the difficulty (level) of the enemy.
        /// </summary>
        private void UnlockLootCallback()
        {
            // The bonus amount comes from the current enemy's experience.
            PlayerData.BonusLoot = RewardManager.GetBonusLoot(PlayerData.CurrentEnemy.Experience);

            if (UnlockedLootIcon != null)
            {
                var itemData = Singleton<Database>.Instance.GetItem(PlayerData.BonusLoot.Type);
                if (itemData != null)
                {
                    UnlockedLootIcon.sprite = itemData.Icon;
                }
            }

            BonusGlow.enabled = false;
            BonusAmount.gameObject.SetActive(true);
            BonusAmount.text = PlayerData.BonusLoot.Amount.ToString();

            UnlockLootButton.gameObject.SetActive(false);
            UnlockLootDisabled.SetActive(true);
            foreach (GameObject target in UnlockLootGlow)
            {
                if (target != null)
                {
                    target.SetActive(false);
                }
            }

            AnalyticsManager.CreateEvent("VideoRewards", "Complete Bonus Loot");
        }

        /// <summary>
        /// This method will trigger after the user has failed to finish watching an ad.
        /// </summary>
        private void AdFailedCallback()
        {
            ResetBonusLoot();
        }

        /// <summary>
        /// Resets the bonus loot.
        /// </summary>
        private void ResetBonusLoot()
        {
            PlayerData.BonusLoot = null;
            lootUnlocked = false;
            UnlockedLootIcon.sprite = spriteBonusLoot;
            BonusGlow.enabled = true;
            BonusAmount.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the canvas order for the ad.
        /// </summary>
        /// <param name="active">If set to <c>true</c> active.</param>
        private void SetCanvasOrder(bool active)
        {
            if (canvas != null)
            {
                canvas.overrideSorting = true;
                // Raises the panel above other canvases while open and puts it back to 0 on close.
                // This does nothing while canvas is unset.
                canvas.sortingOrder = (active) ? 5 : 0;
            }
        }
    }
}
