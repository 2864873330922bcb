/*
 * Holds the chest definitions, the reward item pool and the player's saved chests, and persists
 * the save list as XML in SecurePlayerPrefs under SaveId. A new chest gets a gold Value from the
 * current enemy's level and experience, scaled by the chest's rarity. Opening a chest picks random
 * reward items of the types that chest allows and splits that Value among them. A timed unlock
 * stores the finish time in UTC ticks and schedules a local notification. Load and Save both
 * invoke OnChanged, which the UI uses to rebuild its views.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using WelbeVel.Notification;

namespace WelbeVel.MiniGames.Treasury
{
    [Serializable]
    [CreateAssetMenu(fileName = "Treasury Item", menuName = "WelbeVel/Treasury Item", order = 1)]
    public class TreasuryItemsData : ScriptableObject
    {
        public string SaveId = "TreasureChestData";
        public int MaxSlots = 4;

        [Space]        
        public List<TreasureChest> TreasureChest = new List<TreasureChest>();
        public List<TreasureItem> TreasuryItems = new List<TreasureItem>();

        /// <summary>
        /// Invoked after every Load and Save; it is a public field, so subscribers add and remove
        /// themselves.
        /// </summary>
        public Action OnChanged;

        /// <summary>
        /// Seconds of wait per gem: prices are seconds divided by this and rounded up, so a 7200 s
        /// wait costs 1 gem.
        /// </summary>
        public const float GemPerSecondRatio = 7200f;

        /// <summary>
        /// A saved chest. Unlocking false means locked; Unlocking true with RemainingTime at or
        /// above 0 means a timer ends at that UTC tick count; Unlocking true with -1 is treated by
        /// the UI as ready.
        /// </summary>
        [Serializable]
        public class TreasureInfo
        {
            public bool Unlocking = false;
            /// <summary>
            /// Gold budget set by GetNewFixed and split among the rewards when the chest is opened.
            /// </summary>
            public int Value = 0;
            public int TreasureChestIndex = -1;
            public long RemainingTime = -1;
            public bool SlotOnly = true;
            /// <summary>
            /// Id returned when the unlock notification was scheduled; -1 when none was scheduled.
            /// </summary>
            public int PushNotificationId = -1;
        }

        protected virtual void OnEnable()
        {
            Load();
        }

        /// <summary>
        /// Editor context-menu entries: this one adds and saves a random chest, and the others add
        /// a chest of fixed index 0, 1 or 2.
        /// </summary>
        [ContextMenu("Get Random Treasure")]
        private TreasureInfo GetRandomTreasure()
        {
            return GetNewRandom(true, true);
        }

        [ContextMenu("Get Normal Treasure")]
        private TreasureInfo GetNormalTreasure()
        {
            TreasureInfo data = GetNewFixed(0, true);
            TreasureSaveData.Add(data);                                                
            Save();
            return data;
        }

        [ContextMenu("Get Epic Treasure")]
        private TreasureInfo GetEpicTreasure()
        {
            TreasureInfo data = GetNewFixed(1, true);
            TreasureSaveData.Add(data);
            Save();
            return data;
        }

        [ContextMenu("Get Legendary Treasure")]
        private TreasureInfo GetLegendaryTreasure()
        {
            TreasureInfo data = GetNewFixed(2, true);
            TreasureSaveData.Add(data);
            Save();
            return data;
        }

        public List<TreasureInfo> TreasureSaveData { get; set; }

        public TreasureInfo GetNewRandom(bool slotOnly, bool save, float multiplier = 1f)
        {
            // The chest index comes from RarityListHelper, using the chest list and the
            // multiplier.
            TreasureInfo info = GetNewFixed(RarityListHelper.GetMultipliedRandomTreasuryItemsIndex(TreasureChest, multiplier), slotOnly);

            // Loads first only when a GameManager exists and nothing is loaded yet, because adding
            // with save set needs the list.
            if (GameManager.Instance && TreasureSaveData == null)
            {
                Load();
            }

            if (save)
            {
				TreasureSaveData.Add(info);

                if (save)
                {
                    Save();
                }
            }

            return info;
        }		

        public TreasureInfo GetNewFixed(int index, bool slotOnly)
        {
			TreasureInfo info = new TreasureInfo();            
            info.TreasureChestIndex = index;            
            TreasureChest treasure = TreasureChest[info.TreasureChestIndex];
            info.SlotOnly = slotOnly;
            // Creates enemy data at the account level when no enemy is set, so gold can always be
            // derived.
            if (PlayerData.CurrentEnemy == null)
            {
                PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(Account.Instance.Level);
            }
            int shipLevel = PlayerData.CurrentEnemy.Level;
            int shipExperience = PlayerData.CurrentEnemy.Experience;
            int gold = RewardManager.RandomizeGoldAmount(RewardManager.GetGoldForLevel(shipLevel), shipLevel, shipExperience);
            
            // Scales gold by 100 / Rarity, with a floor of 25 times that factor: Rarity 50 turns
            // 300 gold into 600 and raises anything below 50 to 50.
            float rarity = TreasureChest[info.TreasureChestIndex].Rarity * 1f;
            float temp = 100f / rarity;
            gold = (int)Mathf.Max(gold * temp, 25 * temp);
            info.Value = gold;
            return info;
        }

        /// <summary>
        /// Splits gold across the rewards in three passes. Fixed-value rewards go first, each
        /// subtracting its fixed amount, stopping once gold is spent. The rest then get random
        /// values, with the last one taking the remainder. Finally, duplicates of the same type are
        /// dropped.
        /// </summary>
        private List<TreasureItem> AssignValuesToRewardTypes(List<TreasureItem> rewards, int gold)
        {
            // Assign fixed values.
            int count = rewards.Count;
            bool completed = false;
            List<TreasureItem> acceptedRewards = new List<TreasureItem>();
            for (int i = 0; i < count; i++)
            {
                if (rewards[i].GetFixedValue() > 0)
                {
                    acceptedRewards.Add(rewards[i]);
                    // Fixed rewards cost their fixed value and get AssignValue(0): with 100 gold
                    // and one fixed reward of 30, 70 is left for the rest.
                    gold -= rewards[i].GetFixedValue();
                    rewards[i].AssignValue(0);

                    if (gold <= 0)
                    {
                        completed = true;
                        break;
                    }
                }
            }

            if (!completed)
            {
                // Remove fixed values.
                List<TreasureItem> newRewards = rewards.FindAll(x => !acceptedRewards.Contains(x));

                // Assign random values.
                count = newRewards.Count;
                for (int i = 0; i < count; i++)
                {
                    int valueToSet;
                    if ((i + 1) < count)
                    {
                        // The random value lies between 2 and gold times the reward's Cap; the
                        // amount AssignValue returns is what gets subtracted.
                        valueToSet = Mathf.RoundToInt(UnityEngine.Random.Range(2f, gold * newRewards[i].Cap));

                        if (gold <= 0)
                        {
                            completed = true;
                            break;
                        }
                    }
                    else
                    {
                        valueToSet = gold;
                    }

                    gold -= newRewards[i].AssignValue(valueToSet);
                    acceptedRewards.Add(newRewards[i]);
                }
            }

            // Remove duplicate parts.
            count = acceptedRewards.Count;
            for (int i = 0; i < count; i++)
            {
                TreasureItem reward = acceptedRewards[i];
                for (int j = i + 1; j < count; j++)
                {
                    TreasureItem comparisonReward = acceptedRewards[j];
                    // Two rewards count as duplicates only when their runtime types match and
                    // Duplicate agrees; the later one is removed.
                    if (reward.GetType() == comparisonReward.GetType() && reward.Duplicate(comparisonReward))
                    {
                        acceptedRewards.RemoveAt(j);
                        count = acceptedRewards.Count;
                        // Steps back so the element shifted into position j is still compared.
                        j--;
                    }
                }
            }

            return acceptedRewards;
        }

        public TreasureChest GetTreasureChest(TreasureInfo treasureInfo)
        {
            if (treasureInfo == null)
                return null;

            return GetTreasureChest(treasureInfo.TreasureChestIndex);
        }

        public TreasureChest GetTreasureChest(int index)
        {
            if (TreasureChest.Count == 0)
                return null;

            // Out-of-range indexes clamp to the ends: -1 gives the first chest, and 5 with three
            // chests gives the last.
            index = Mathf.Clamp(index, 0, TreasureChest.Count - 1);

            return TreasureChest[index];
        }

        public TreasureItem GetTreasuryItem(int index)
        {
            if (TreasuryItems.Count == 0)
                return null;

            index = Mathf.Clamp(index, 0, TreasuryItems.Count - 1);

            return TreasuryItems[index];
        }

        public virtual List<TreasureInfo> GetSavedSlotOnlyTreasureSlots()
        {
            if (TreasureSaveData == null)
            {
                Load();
            }

            // A filtered copy in save order; a chest's position here differs from its save index
            // when non-slot entries come before it.
            return TreasureSaveData.FindAll(a => a.SlotOnly);
        }

        public virtual List<int> GetSavedSlotOnlyTreasureIndex()
        {
            if (TreasureSaveData == null)
            {
                Load();
            }

            List<int> treasureInfoIndexes = new List<int>();

            for(int i = 0; i < TreasureSaveData.Count; i++)
            {
                if(TreasureSaveData[i].SlotOnly)
                {
                    treasureInfoIndexes.Add(i);
                }
            }

            return treasureInfoIndexes;
        }

        public virtual void UnlockTreasure(TreasureInfo treasureInfo, bool disableTimeLimit = false)
        {
            treasureInfo.Unlocking = true;

            if(!disableTimeLimit)
            {
                TreasureChest treasure = GetTreasureChest(treasureInfo.TreasureChestIndex);
                // The finish time is now plus WaitTime, in UTC ticks; the gem price uses the gap
                // between this value and now.
                treasureInfo.RemainingTime = TimeTools.ProtectedTime.GetUTCTime().AddSeconds(treasure.WaitTime).Ticks;
                treasureInfo.PushNotificationId = PushNotification.ScheduleLocalNotification("Chest opened. Claim Now!", TimeSpan.FromSeconds(treasure.WaitTime), IconType.TreasureIcon);
            }

            Save();
        }

        /// <summary>
        /// An out-of-range index returns null; otherwise the entry leaves the save list before
        /// rewards are rolled, and the other overload saves that removal.
        /// </summary>
        public virtual List<TreasureItem> OpenTreasure(int saveDataindex)
        {
            if (saveDataindex < TreasureSaveData.Count)
            {
                TreasureInfo treasureInfo = TreasureSaveData[saveDataindex];
                TreasureSaveData.RemoveAt(saveDataindex);

                return OpenTreasure(treasureInfo);
            }

            return null;
        }

        public virtual List<TreasureItem> OpenTreasure(TreasureInfo treasureInfo)
        {
            TreasureChest treasure = TreasureChest[treasureInfo.TreasureChestIndex];
            Type[] supportedTypes = treasure.GetSupportedTypes();

            // Picks items of the chest's supported types from TreasuryItems, bounded by its rarity
            // min and max and its total item count.
            var rewards = RarityListHelper.GetRandomTreasuryItems(TreasuryItems, supportedTypes, treasure.RarityMinItems, treasure.RarityMaxItems, treasure.TotalTreasureItems) as List<TreasureItem>;
            rewards = AssignValuesToRewardTypes(rewards, treasureInfo.Value);

            // Debugging.
            int count = rewards.Count;
            for (int i = 0; i < count; i++)
            {
                rewards[i].GetTreasury();
                rewards[i].DebugContent();
            }

            Save();

            return rewards;
        }

        public virtual bool HasFreeSlot()
        {
            if (TreasureSaveData == null) return false;
            // With MaxSlots 4, three slot-only saves return true and four return false.
            int slotItems = 0;
            for(int i = 0; i < TreasureSaveData.Count; i++)
            {
                if(TreasureSaveData[i].SlotOnly) slotItems++;
            }
            // This returns true while there is still a free slot, and false when no data has been
            // loaded.
            return (slotItems < MaxSlots);
        }

        public List<TreasureInfo> Load()
        {
            // A null result becomes an empty list, so TreasureSaveData is non-null afterwards.
            TreasureSaveData = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<List<TreasureInfo>>(SecurePlayerPrefs.GetString(SaveId, string.Empty)) ?? new List<TreasureInfo>();

            if (OnChanged != null)
            {
                OnChanged();
            }

            return TreasureSaveData;
        }

        public void Save()
        {
            SecurePlayerPrefs.SetString(SaveId, WelbeVel.Serialize.SerializeToString.XmlSerializeToString(TreasureSaveData));

            if (OnChanged != null)
            {
                OnChanged();
            }
        }
    }
}
