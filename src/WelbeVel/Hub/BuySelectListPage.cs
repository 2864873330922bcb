/*
 * Generic base for a page that lists shop entries of type T as BuySelectListItem rows. On each
 * menu update it walks ShopList, skips entries that IgnoreCondition rejects, and fills rows in
 * order. Rows are created from the prefab only when none exists yet at that position. Subclasses
 * supply the list, the prefab and the save key, and override the row, click and filter hooks.
 * Unlocked entry ids are stored as an XML string list under SaveID.
 */
namespace WelbeVel.Hub
{
    using System.Collections.Generic;
    using WelbeVel.Utility;
    using WelbeVel.Serialize;
    using UnityEngine.Events;
    using UnityEngine;

    public abstract class BuySelectListPage<T> : PageBase where T : class
    {
        #region Variables

        public Transform Content;
        protected List<BuySelectListItem> _listItem = new List<BuySelectListItem>();
        /// <summary>
        /// Ids of unlocked entries, filled by Load and written by Save.
        /// </summary>
        protected List<string> _unLockedItem = new List<string>();
        protected abstract List<T> ShopList { get; }
        protected abstract BuySelectListItem ListItemPrefab { get; }

        #endregion Variables

        #region Propery

        public abstract string SaveID { get; }

        #endregion Propery

        #region Core

        protected override void MenuUpdate()
        {
            UpdateList();
        }

        #endregion Core

        #region Method

        /// <summary>
        /// index is the row position among shown entries and shopListindex is the entry's position
        /// in ShopList. They differ once entries are skipped: with entry 1 ignored, entry 2 lands
        /// in row 1.
        /// </summary>
        protected virtual BuySelectListItem GetListItem(int index, int shopListindex)
        {
            // Existing rows are reused as they are. Their item info and click handlers keep the
            // entry bound when the row was made, and only SetListdata runs again for them.
            if (index < _listItem.Count)
            {
                return _listItem[index];
            }

            BuySelectListItem listItem = Instantiate(ListItemPrefab, Content);
            RectTransform rectTransform = listItem.transform as RectTransform;
            UtilityFunctions.ResetLocalRectTransform(rectTransform);
            listItem.gameObject.SetActive(true);

            listItem.SetItemInfo(index, MenuData, ShopList[shopListindex]);

            if (listItem.SelectButton != null)
            {
                // The handlers read _listItem[index] at click time. By then this row has been
                // appended at that index, because rows are created in order starting at
                // _listItem.Count.
                listItem.SelectButton.onClick.AddListener(() => OnClickSelect(shopListindex, _listItem[index]));
            }
            if (listItem.BuyButton != null)
            {
                listItem.BuyButton.onClick.AddListener(() => OnClickBuy(shopListindex, _listItem[index]));
            }
            if (listItem.LevelRequiredButton != null)
            {
                listItem.LevelRequiredButton.Interactable = true;
                listItem.LevelRequiredButton.onClick.AddListener(() => OnLevelRequired(shopListindex, _listItem[index]));
            }

            _listItem.Add(listItem);
            return listItem;
        }

        protected virtual bool NullCheck()
        {
            // True means the page cannot build rows yet, and UpdateList returns without touching
            // them.
            if (ShopList == null || ListItemPrefab == null)
            {
                return true;
            }
            return false;
        }

        protected virtual void UpdateList()
        {
            if (NullCheck())
            {
                return;
            }

            // num counts shown rows, so skipped entries leave no gaps. Rows beyond num from an
            // earlier, longer pass are left as they were.
            int num = 0;
            for (int i = 0; i < ShopList.Count; i++)
            {
                if (IgnoreCondition(ShopList[i], i))
                {
                    continue;
                }
                SetListdata(GetListItem(num, i), ShopList[i], i);
                num++;
            }
        }

        protected virtual bool IgnoreCondition(T ShopItem, int index)
        {
            return false;
        }

        protected virtual void SetListdata(BuySelectListItem ListItem, T ShopItem, int index)
        { }

        protected virtual void OnClickSelect(int index, BuySelectListItem listItem)
        {
            
        }

        protected virtual void OnClickBuy(int index, BuySelectListItem listItem)
        { }

        protected virtual void OnLevelRequired(int index, BuySelectListItem listItem)
        {
            
        }

        #endregion Method

        #region Save Load

        protected virtual void Load()
        {
            // A null result from deserialization falls back to an empty list.
            _unLockedItem = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(SaveID, string.Empty)) ?? new List<string>();
        }

        protected virtual void Save()
        {
            SecurePlayerPrefs.SetString(SaveID, SerializeToString.XmlSerializeToString(_unLockedItem));
        }

        #endregion
    }
}
