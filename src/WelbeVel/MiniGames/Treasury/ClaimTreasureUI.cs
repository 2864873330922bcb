/*
 * Drives the post-battle chest screen: it rolls one new chest in Awake and shows it with claim,
 * open, ad-unlock and gem-unlock buttons, beside the saved slot chests and their own buttons.
 * Claiming appends the rolled chest to the save list. Unlocking marks a chest Unlocking with
 * RemainingTime -1, which the UI treats as ready to open. Opening rolls rewards through the data
 * asset, then waits for the treasure scene loader before playing the open animation with the
 * stored chest and rewards. UpdateSlotsUI rebuilds the slots after each change, and Update
 * refreshes the timer text every frame.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.UI;

namespace WelbeVel.MiniGames.Treasury
{
    public class ClaimTreasureUI : BaseTreasureUI
    {
        public UIButton ClaimButton;
        public UIButton OpenButton;
        public UIButton GemUnlockButton;        
        public UIButton AdUnlockButton;
        public GameObject SlotsFull;

        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Image TreasureImage;

        [TermsPopup]
        [Header("Localization")]
        public string ClaimLocalization;
        protected string _claimlocalized;
        [TermsPopup]
        public string SlotsAreFullLocalization;
        protected string _slotsAreFullLocalized;

        /// <summary>
        /// Slot-only entries of the save list in save order, so an index here matches the slot
        /// position but not necessarily the save list index.
        /// </summary>
        protected List<TreasuryItemsData.TreasureInfo> _treasureInfoList;
        /// <summary>
        /// The chest rolled in Awake; it stays out of the save list until it is claimed.
        /// </summary>
        protected TreasuryItemsData.TreasureInfo _currentTreasure;

        [MenuName]
        [Header("Open Treasure UI")]
        public string TreasureMenu;

        protected override void Awake()
        {            
			base.Awake();
			
            if(ClaimButton != null)
            {
                ClaimButton.onClick.AddListener(OnClaimButton);
            }

            if(OpenButton != null)
            {
                // The lambda reads _currentTreasure at click time, so it acts on the chest rolled
                // below rather than the null value the field holds here.
                OpenButton.onClick.AddListener(() => OnOpenClick(_currentTreasure));
            }

            if(AdUnlockButton != null)
            {
                AdUnlockButton.onClick.AddListener(() => OnUnlockAdClick(_currentTreasure));
            }
            
            if(GemUnlockButton != null)
            {
                GemUnlockButton.onClick.AddListener(() => OnUnlockIAPCurrencyClick(_currentTreasure));
            }

            // Runs after base.Awake so that SlotItems already exists.
            UpdateSlotsUI();

            // Neptune-class ships roll with multiplier 2 instead of the default 1; the chest is
            // slot-only and not saved yet.
            if(GameManager.Instance.Player.GetComponent<Player>().PlayerShipData.ShipClass == ShipClass.Neptune)
            {
                _currentTreasure = Data.GetNewRandom(true, false, 2f);
            }
            else
            {
                _currentTreasure = Data.GetNewRandom(true, false);
            }
            
            // Chest index 0 is reported as Normal, 1 as Epic and any other value as Legendary.
            string type = _currentTreasure.TreasureChestIndex == 0 ? "Normal" : _currentTreasure.TreasureChestIndex == 1 ? "Epic" : "Legendary";
            AnalyticsManager.CreateEvent("TreasureChests", "Game: Received: " + type);
        }

        protected override void OnEnable()
        {
            // Once the flag is set, enabling the screen again shows loot and deactivates this
            // object.
            if(GameManager.Instance.TreasureHandled)
            {
                EventManager.ShowLoot();
                gameObject.SetActive(false);
            }

            _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();
            // Set before base.OnEnable, whose SetLocalizationText call draws the current chest.
            GameManager.Instance.TreasureHandled = true;

            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Loot is shown whenever the screen closes.
            EventManager.ShowLoot();
        }

        /// <summary>
        /// Replaces the base version, so this enable path doesn't rebuild the slot index map; that
        /// map comes from Data's change callback.
        /// </summary>
        protected override void SetLocalizationText()
        {
            _claimlocalized = ScriptLocalization.Get(ClaimLocalization);
            _slotsAreFullLocalized = ScriptLocalization.Get(SlotsAreFullLocalization);

            SetTreasureUI();
        }

        protected void SetTreasureUI()
        {
            TreasureChest treasure = Data.GetTreasureChest(_currentTreasure);

            if(treasure != null)
            {
                if (TreasureImage != null)
                {
                    TreasureImage.sprite = treasure.Icon;
                }
                
                if(TitleText != null)
                {
                    TitleText.text = treasure.ItemName;
                }
            }

            if(OpenButton != null)
            {
                // Open appears only for a chest that is unlocking with RemainingTime -1, the ready
                // state set by UnlockTreasure below.
                OpenButton.gameObject.SetActive(_currentTreasure.Unlocking && _currentTreasure.RemainingTime == -1);
            }
                        
            if(treasure.UnlockType == UnlockType.Ad)
            {
                if(AdUnlockButton != null)
                {
                    AdUnlockButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if(GemUnlockButton != null)
                {
                    GemUnlockButton.gameObject.SetActive(true);
                    // The gem price is the full wait divided by GemPerSecondRatio, rounded up: a
                    // 14400 s wait gives 2 gems and a 3600 s wait gives 1.
                    GemUnlockButton.Text.text = Mathf.CeilToInt(treasure.WaitTime / TreasuryItemsData.GemPerSecondRatio).ToString();
                }
            }
        }

        protected void Update()
        {
            UpdateSlotTimers();
        }

        protected virtual void UpdateSlotTimers()
        {
            // Only slots with a running timer, where RemainingTime holds the finish time in ticks,
            // get their bottom text refreshed each frame.
            for(int i = 0; i < SlotItems.Length; i++)
            {
                TreasurySlotItem slot = SlotItems[i];

                if(i < _slotOnlyTreasureIndex.Count)
                {                    
                    int index = _slotOnlyTreasureIndex[i];
                    TreasuryItemsData.TreasureInfo info = Data.TreasureSaveData[index];
                    
                    if(info != null && info.RemainingTime >= 0)
                    {
                        slot.SetBottomText(info);
                        // A chest that just became READY gets its Open button.
                        if (info.RemainingTime == -1) UpdateSlotsUI();
                    }
                }
            }
        }

        protected override void CreateSlotItems()
        {
            base.CreateSlotItems();

            // The per-slot open, ad and gem buttons pass the slot position, which indexes
            // _treasureInfoList.
            for(int i = 0; i < SlotItems.Length; i++)
            {
                int tempIndex = i;
                SlotItems[i].OpenButton.onClick.AddListener(() => OnOpenClick(tempIndex));
                SlotItems[i].AdButton.onClick.AddListener(() => OnUnlockAdClick(tempIndex));
                SlotItems[i].GemUnlockButton.onClick.AddListener(() => OnUnlockIAPCurrencyClick(tempIndex));
            }
        }

        protected virtual void UpdateSlotsUI()
        {
            if (Data == null)
            {
                return;
            }

            // Re-reads the slot-only chests so the loop sees claims, opens and unlocks made since
            // the last call.
            _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();

            int slotItems = 0;
            for(int i = 0; i < SlotItems.Length; i++)
            {
                TreasurySlotItem slot = SlotItems[i];
                if(i < _treasureInfoList.Count)
                {
                    TreasuryItemsData.TreasureInfo info = _treasureInfoList[i];
                    TreasureChest treasure = Data.GetTreasureChest(info);

                    slotItems++;
                    slot.SetState(true);
                    slot.SetIcon(treasure.Icon);
                    slot.SetBottomText(info);

                    // A locked chest, or one whose timer still runs, keeps its ad or gem button
                    // and skips the Open setup through continue; a ready chest falls through and
                    // shows Open.
                    if (info.SlotOnly)
                    {
                        if (!info.Unlocking || info.RemainingTime > -1)
                        {
                            if (treasure.UnlockType == UnlockType.Ad)
                            {
                                slot.AdButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                slot.GemUnlockButton.gameObject.SetActive(true);
                                if(info.RemainingTime > -1)
                                {
                                    // RemainingTime minus now in ticks is the time left; its
                                    // seconds divided by GemPerSecondRatio and rounded up give the
                                    // price, so 3600 s left costs 1 gem and 7201 s costs 2.
                                    System.TimeSpan earned = new System.TimeSpan(info.RemainingTime - TimeTools.ProtectedTime.GetUTCTime().Ticks);
                                    slot.GemUnlockButton.Text.text = Mathf.CeilToInt((float)(System.TimeSpan.FromTicks(earned.Ticks).TotalSeconds / TreasuryItemsData.GemPerSecondRatio)).ToString();
                                }
                                else
                                {
                                    slot.GemUnlockButton.Text.text = Mathf.CeilToInt(treasure.WaitTime / TreasuryItemsData.GemPerSecondRatio).ToString();
                                }
                            }

                            continue;
                        }
                    }

                    slot.OpenButton.gameObject.SetActive(true);
                    slot.AdButton.gameObject.SetActive(false);
                    slot.GemUnlockButton.gameObject.SetActive(false);
                }
                else
                {
                    slot.SetState(false);
                }
            }            

            if (ClaimButton != null)
            {
                // Counts the slots filled in this pass; at MaxSlots the claim button is disabled
                // and the full notice is shown.
                ClaimButton.Interactable = slotItems < Data.MaxSlots;
                SlotsFull.SetActive(!ClaimButton.Interactable);
            }
        }

        protected virtual void OnClaimButton()
        {
            // Adds the rolled chest only while fewer than MaxSlots slot-only entries are saved;
            // otherwise the click does nothing.
            if(Data.HasFreeSlot())
            {
                Data.TreasureSaveData.Add(_currentTreasure);
                Data.Save();

                _treasureInfoList = Data.GetSavedSlotOnlyTreasureSlots();

                UpdateSlotsUI();
                GameManager.Instance.TreasureHandled = true;
                EventManager.ShowLoot();

                // Analytics.
                AnalyticsManager.CreateEvent("TreasureChests", "Game: Claimed Chest");
                WelbeVel.UI.MenuManager.Instance.CloseMenu(TreasureMenu);
            }
        }

        /// <summary>
        /// These fields hold the chest and its rewards from the start of the scene load until its
        /// finish callback, where the animation needs them.
        /// </summary>
        private List<TreasureItem> curRewards = null;
        private TreasuryItemsData.TreasureInfo curInfo = null;

        protected virtual void OnOpenClick(int index)
        {
            curInfo = _treasureInfoList[index];
            // OpenTreasure removes the save entry at this position, rolls its rewards and saves.
            curRewards = Data.OpenTreasure(index); 

            // The finish listener is added on each open and removed in
            // OnTreasureSceneLoadingFinish, so it isn't left in place for later loads.
            TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);            
            TreasureSceneLoaderUI.Instance.LoadScene();

            // Analytics.
            AnalyticsManager.CreateEvent("TreasureChests", "Game: Opened Slot Chest");
        }

        protected virtual void OnOpenClick(TreasuryItemsData.TreasureInfo treasure)
        {
            curInfo = treasure;            
            // The rolled chest was never added to the save list, so nothing is removed; its
            // rewards are rolled from its Value.
            curRewards = Data.OpenTreasure(curInfo);
            GameManager.Instance.TreasureHandled = true;
            
            TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
            TreasureSceneLoaderUI.Instance.LoadScene();

            // Analytics.
            AnalyticsManager.CreateEvent("TreasureChests", "Game: Opened Unclaimed Chest");
        }

        protected void OnTreasureSceneLoadingFinish()
        {
            MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
            // Removed here because both open handlers add it again before each load.
            TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
            OpenTreasureAnimation.PlayTreasureAnim(curInfo, curRewards, Data, null);

            // Redraws the slots and the current chest, since opening changed the save list.
            UpdateSlotsUI();
            SetTreasureUI();
        }

        protected virtual void OnUnlockAdClick(int index)
        {
            // The unlock runs from the callback passed to ShowRewardVideo, not on the click
            // itself.
            VideoAdHandler.Instance.ShowRewardVideo(() =>
            {
                UnlockTreasure(index);
            });
        }

        protected virtual void OnUnlockAdClick(TreasuryItemsData.TreasureInfo treasure)
        {
            VideoAdHandler.Instance.ShowRewardVideo(() =>
            {
                UnlockTreasure(treasure, true);
            });
        }

        protected virtual void OnUnlockIAPCurrencyClick(int index)
        {
            // Slot clicks are reported as claimed chests, with unclaimed set to false.
            TreasuryItemsData.TreasureInfo treasure = _treasureInfoList[index];
            OnUnlockIAPCurrencyClick(treasure, false);
        }

        protected virtual void OnUnlockIAPCurrencyClick(TreasuryItemsData.TreasureInfo treasure, bool unclaimed = true)
        {
            if (treasure != null)
            {
                TreasureChest tr = Data.TreasureChest[treasure.TreasureChestIndex];
                int price;
                // A running timer is priced by the time left, otherwise by the chest's full
                // WaitTime; both divide seconds by GemPerSecondRatio and round up.
                if (treasure.RemainingTime > -1)
                {
                    price = Mathf.CeilToInt((float)(System.TimeSpan.FromTicks(new System.TimeSpan(treasure.RemainingTime - WelbeVel.TimeTools.ProtectedTime.GetUTCTime().Ticks).Ticks).TotalSeconds / TreasuryItemsData.GemPerSecondRatio));
                }
                else
                {
                    price = Mathf.CeilToInt(tr.WaitTime / TreasuryItemsData.GemPerSecondRatio);
                }
                // PurchaseItem's result gates the unlock, and a false result leaves the chest
                // untouched. The effect position comes from the main gem button even for slot
                // clicks.
                if (Account.Instance.IapCurrencyProperty.PurchaseItem(price, GemUnlockButton.transform.position))
                {
                    UnlockTreasure(treasure, unclaimed, false);
                }
            }
        }

        protected virtual void UnlockTreasure(int index)
        {
            UnlockTreasure(_treasureInfoList[index], false, true);
        }

        /// <summary>
        /// Skips the timer: Unlocking true with RemainingTime -1 is the ready-to-open state that
        /// shows the Open buttons.
        /// </summary>
        protected virtual void UnlockTreasure(TreasuryItemsData.TreasureInfo treasure, bool unclaimed = true, bool ad = true)
        {
            if (treasure != null)
            {
                treasure.Unlocking = true;
                treasure.RemainingTime = -1;

                // Refreshes the slot index map now; Save then fires OnChanged again for other
                // listeners.
                OnChanged();
                Data.Save();
            }

            UpdateSlotsUI();
            SetTreasureUI();

            // Analytics is sent only outside the editor and when IAP test mode is off; the ad and
            // unclaimed flags pick the event text.
            if (!Application.isEditor && !IAPManager.Instance.TestMode)
            {
                // Analytics.
                string type = treasure.TreasureChestIndex == 0 ? "Normal" : treasure.TreasureChestIndex == 1 ? "Epic" : "Legendary";
                string unlock = ad ? "Ad" : "Gem";
                if (unclaimed)
                {
                    AnalyticsManager.CreateEvent("TreasureChests", "Game: " + unlock + " Unlocked Unclaimed " + type);
                }
                else
                {
                    AnalyticsManager.CreateEvent("TreasureChests", "Game: " + unlock + " Unlocked "+type+" in slots");
                }
            }
        }
    }
}
