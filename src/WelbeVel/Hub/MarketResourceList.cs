/*
 * Abstract base for market pages that lay out every database item as cells, grouped in tier rows,
 * with one cell selected at a time. Awake builds one MarketTier for each tier number from 0 up to
 * the highest found, collects all cells into one flat list, and wires each cell's button to its
 * flat index. MenuUpdate fetches the MarketBuyTab and calls UpdateList. UpdateList sets tier lock
 * labels, lets subclasses fill each cell through SetListdata, and re-applies the selection. Load
 * and Save store a string list as XML in SecurePlayerPrefs under SaveID.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.Utility;
using WelbeVel.UI;
namespace WelbeVel.Hub
{
    public abstract class MarketResourceList : PageBase
    {
        public abstract string SaveID
        {
            get;
        }

        public MarketTier MarketTierPrefab;
        public Transform Content;
        protected List<MarketTier> _marketTiers = new List<MarketTier>();
        protected List<MarketResourceItem> _marketResourceItems =  new List<MarketResourceItem>();
        /// <summary>
        /// String list filled by Load and written by Save; no other member of this class reads it.
        /// </summary>
        protected List<string> _unLockedItem = new List<string>(); 
     
        /// <summary>
        /// Flat index into _marketResourceItems. It starts at 0, so the first cell is selected on
        /// the first UpdateList.
        /// </summary>
        protected int _currentSelected = 0;
        protected MarketBuyTab _marketTab = null;

        protected virtual void Awake()
        {
            CreateList();
        }

        protected override void MenuUpdate()
        {
            _marketTab = MenuData.GetMenuTab<MarketBuyTab>();
            // UpdateList calls _marketTab.GetMarketItem, so the tab must be fetched first.
            UpdateList();
        }

        protected virtual void CreateList()
        {
            int highestTier = 0;
            foreach (ItemStats stats in Singleton<Database>.Instance.GlobalStats.ItemStats)
            {
                if (highestTier < stats.TierNumber)
                {
                    highestTier = stats.TierNumber;
                }
            }

            int totalIndex = 0;
            // The loop is inclusive: with a highest tier of 2, rows 0, 1 and 2 are created, and a
            // tier number with no items gets an empty row.
            for (int i = 0; i <= highestTier; i++)
            {
                GameObject obj = Object.Instantiate(MarketTierPrefab.gameObject, Content);
                RectTransform rectTransform = obj.transform as RectTransform;
                rectTransform.ResetLocalRectTransform();
                MarketTier marketTier = obj.GetComponent<MarketTier>();
                _marketTiers.Add(marketTier);

                // Cells are appended in tier order, which matches the index order used when wiring
                // the buttons below.
                _marketResourceItems.AddRange(marketTier.SetTier(i));

                for (int j = 0; j < marketTier.MarketProducts.Length; j++)
                {
                    MarketResourceItem item = marketTier.MarketProducts[j];
                    // A fresh copy per cell, so each closure captures its own index; capturing
                    // totalIndex itself would give every button the final count.
                    int index = totalIndex;
                    item.Button.onClick.AddListener(() => OnSelect(index));
                    totalIndex++;
                }
            }
        }

        protected virtual void UpdateList( bool forceUnlock = false)
        {
            for (int i = 0; i < _marketResourceItems.Count; i++)
            {
                MarketResourceItem item = _marketResourceItems[i]; 
                int unlockThread = _marketTab.GetMarketItem(item.Stats.ItemType).LockedLvl;
                // Passes true when forced, or when the item's LockedLvl is at most the menu level
                // (LockedLvl 3 at level 3 passes true). The tier row is chosen by LockedLvl and
                // set once per item, so the last item processed for a row decides its label.
                _marketTiers[unlockThread].SetLocked(forceUnlock || _marketTab.GetMarketItem(item.Stats.ItemType).LockedLvl < MenuData.GetLevel() + 1);                
                SetListdata(item, i);
            }
            // forceUpdate re-applies Selected to the current cell after the list is refreshed,
            // even though the index is unchanged.
            OnSelect(_currentSelected,true);
        }

        protected virtual void OnSelect(int index,bool forceUpdate = false)
        {
            // Does nothing for an empty list, or when the same cell is chosen again without force.
            if ((_currentSelected == index && !forceUpdate) || _marketResourceItems.Count == 0)
            {
                return;
            }

            // An index of -1 counts as no selection; otherwise the previous cell reverts to
            // UnLocked, whatever state it had before.
            if (_currentSelected > -1 && _currentSelected != index)
            {
                _marketResourceItems[_currentSelected].SetState(MarketResourceItem.StateType.UnLocked);
            }

            _marketResourceItems[index].SetState(MarketResourceItem.StateType.Selected);
            _currentSelected = index;
        }

        protected virtual void SetListdata(MarketResourceItem item, int index)
        { 
        
        }

        protected virtual void Load()
        { 
            // If deserialization yields null, the list falls back to an empty list instead of
            // null.
            _unLockedItem = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new List<string>();
        }

        protected virtual void Save()
        { 
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(_unLockedItem));
        }
    }
}
