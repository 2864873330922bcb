/*
 * One tier row of the market. SetTier destroys any cells the row built before, creates one cell
 * for each database item whose tier number matches, and returns the new cells to the caller, which
 * indexes them. SetLocked rewrites the row heading with a localized label followed by the tier
 * number counted from 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Utility;

namespace WelbeVel.Hub
{
    public class MarketTier : MonoBehaviour
    {
        public Text TierText;
        [Space]
        public Transform Content;
        public MarketResourceItem MarketProductPrefab;

        public MarketResourceItem[] MarketProducts
        {
            get;
            protected set;
        }

        protected int _tierNumber;

        public List<MarketResourceItem> SetTier(int value)
        {
            _tierNumber = value;
            List<MarketResourceItem> items = new List<MarketResourceItem>();

            // Calling SetTier again rebuilds the row, and the earlier cells are removed first so
            // they don't pile up under Content.
            if (MarketProducts != null)
            {
                foreach (var item in MarketProducts)
                {
                    if (item != null)
                    {
                        // This destroys the item's whole GameObject, not just its component.
                        Destroy(item.gameObject);
                    }
                }
            }

            // Scans the whole database item list, so each cell's position in the row follows the
            // database order.
            foreach (ItemStats stats in Singleton<Database>.Instance.GlobalStats.ItemStats)
            {
                if (stats.TierNumber != value)
                {
                    continue;
                }

                GameObject obj = Instantiate(MarketProductPrefab.gameObject, Content);
                RectTransform rectTransform = obj.transform as RectTransform;
                rectTransform.ResetLocalRectTransform();
                MarketResourceItem item = obj.GetComponent<MarketResourceItem>();
                item.SetProduct(stats);

                items.Add(item);
            }

            // The stored array and the returned list hold the same cells in the same order.
            MarketProducts = items.ToArray();

            return items;
        }

        public void SetLocked(bool value)
        {
            if (TierText != null)
            {

                // true shows the plain tier label and false shows the unlock label in red.
                // _tierNumber 0 is shown as 1 in both.
                if(value == true)
                {
                    string tierTextLocked = I2.Loc.ScriptLocalization.Get("Market/Tier");
                    TierText.text = tierTextLocked +" "+ (_tierNumber + 1);
                }
                else
                {
                    string tierTextUnlocked = I2.Loc.ScriptLocalization.Get("Market/UnlockMarket");
                    
                    TierText.text = "<color=#FF0000FF>" + tierTextUnlocked +" "+ (_tierNumber + 1) +"</color> ";


                }
            }
        }
    }
}
