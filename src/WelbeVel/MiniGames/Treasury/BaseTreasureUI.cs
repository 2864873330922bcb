/*
 * Builds one clickable slot per MaxSlots from the treasury data asset and maps each slot position
 * to a saved chest. Awake loads the save list and creates the slots. OnEnable subscribes to the
 * data's OnChanged callback and to localization events, and OnDisable removes both. Each change
 * rebuilds _slotOnlyTreasureIndex, and a slot click uses that map to start the timed unlock of its
 * chest.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.MiniGames.Treasury
{
    public abstract class BaseTreasureUI : MonoBehaviour
    {
        [Header("Treasury Data")]
        public TreasuryItemsData Data;

        [Header("Slot")]
        public TreasurySlotItem TreasurySlotPrefab;
        public Transform SlotParent;

        /// <summary>
        /// One instance per slot, created in CreateSlotItems; index i is the on-screen slot
        /// position.
        /// </summary>
        protected TreasurySlotItem[] SlotItems;
        /// <summary>
        /// Maps slot position to an index in Data.TreasureSaveData: saves of [slot-only, not
        /// slot-only, slot-only] give [0, 2].
        /// </summary>
        protected List<int> _slotOnlyTreasureIndex = new List<int>();

        protected virtual void Awake()
        {  
            Data.Load();            
            CreateSlotItems();
        }

        protected virtual void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += SetLocalizationText;
            Data.OnChanged += OnChanged;
            // Runs once at enable so the index map is current even before any change event fires.
            SetLocalizationText();
        }

        protected virtual void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
            Data.OnChanged -= OnChanged;
        }

        protected virtual void CreateSlotItems()
        {
            SlotItems = new TreasurySlotItem[Data.MaxSlots];
            for(int i = 0; i < Data.MaxSlots; i++)
            {
                GameObject obj = Instantiate(TreasurySlotPrefab.gameObject, SlotParent);
                UtilityFunctions.ResetLocalRectTransform((RectTransform)obj.transform);
                SlotItems[i] = obj.GetComponent<TreasurySlotItem>();
            }

            for (int i = 0; i < SlotItems.Length; i++)
            {
                // Copies the loop variable so each listener keeps its own slot number; capturing i
                // directly would give every button the same final value.
                int tempIndex = i;
                SlotItems[i].Button.onClick.AddListener(() => ShowTreasure(tempIndex));
            }
        }

        protected string GetTreasureContainsList(string[] StringTypes)
        {
            string contains = string.Empty;
            if (StringTypes != null)
            {
                for (int i = 0; i < StringTypes.Length; i++)
                {
                    // Resolves each type name and reads its public static ItemName property,
                    // joining the names with a comma and space; a type without that property adds
                    // nothing.
                    System.Type type = System.Type.GetType(StringTypes[i]);
                    System.Reflection.PropertyInfo info = type.GetProperty("ItemName", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                    if (info != null)
                    {
                        string typeId = info.GetValue(null, null) as string;
                        contains += typeId;
                        if (i + 1 < StringTypes.Length)
                        {
                            contains += ", ";
                        }
                    }
                }
            }
            return contains;
        }

        protected virtual void SetLocalizationText()
        {
            OnChanged();
        }

        protected virtual void OnChanged()
        {
            _slotOnlyTreasureIndex = Data.GetSavedSlotOnlyTreasureIndex();            
        }

        /// <summary>
        /// Tapping a locked chest in a slot starts its timed unlock.
        /// </summary>
        protected virtual void ShowTreasure(int index)
        {
            // Slots beyond the saved count are ignored, and a chest that is already unlocking
            // isn't restarted.
            if (index < _slotOnlyTreasureIndex.Count && !Data.TreasureSaveData[_slotOnlyTreasureIndex[index]].Unlocking)
                Data.UnlockTreasure(Data.TreasureSaveData[_slotOnlyTreasureIndex[index]]);
        }
    }
}
