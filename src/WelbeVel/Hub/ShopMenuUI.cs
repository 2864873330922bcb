/*
 * Hosts the hub shop screen, reusing one child of Shop per shop prefab. Awake pools Shop's
 * existing children. MenuOpen hides the current page, then for ShopData shows the pooled page
 * whose name equals the prefab's, or instantiates and pools a new one. It then hands the page the
 * menu data and this instance. OnDisable hides the page, reports the close and removes the upgrade
 * page from menu history. The same instance also places the quest-complete effect and toggles the
 * upgrade page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.Utility;
using WelbeVel;
using System.Collections.Generic;


namespace WelbeVel.Hub
{
	public class ShopMenuUI : MonoBehaviour, IMenuOpen, IMenuData
    {
		public GameObject Shop;
        public HubMenuUpgrade HubMenuUpgrade;
        public UIButton CloseButton;
        public RectTransform QuestCompleteEffect;
        protected QuestDailyTab _dailyQuestTab;

        protected MenuBaseData _menuData;
		public MenuBaseData MenuData { 
			get { return _menuData; }
			set { _menuData = value; }
		}
        public Transform CurrentMenu { get; protected set; }
        /// <summary>
        /// Pages are matched by GameObject name, so each pooled child must carry its prefab's name.
        /// </summary>
        protected List<Transform> _menuPools = new List<Transform>();
		
        protected virtual void Awake()
		{
            if (Shop != null)
            {
                foreach (Transform child in Shop.transform)
                {
                    _menuPools.Add(child);
                }
            }

            if (HubMenuUpgrade != null)
            {
                HubMenuUpgrade.gameObject.SetActive(false);
            }
		}
		
        protected virtual void OnEnable()
        {
			EventManager.OnPlayQuestCompleteEffect += OnPlayQuestCompleteEffect;
        }

        protected virtual void OnDisable()
        {
            // Hiding the page first means the next MenuOpen starts with no stale CurrentMenu.
            DisableCurrentMenu();

            if (MenuData != null)
            {
                HubEvents.MenuClosed(MenuData.Name);
            }

			EventManager.OnPlayQuestCompleteEffect -= OnPlayQuestCompleteEffect;
            MenuManager.Instance.RemoveMenuFromHistory(HubMenuUpgrade.transform);
        }
		
		private void OnPlayQuestCompleteEffect(RectTransform questLocation)
		{
            QuestCompleteEffect.gameObject.SetActive(true);
            // Follows the quest's x and y but keeps the effect's own z.
            QuestCompleteEffect.position = new Vector3(questLocation.position.x, questLocation.position.y, QuestCompleteEffect.position.z);
        }
		
        public void MenuOpen()
        {            
            DisableCurrentMenu();

            if (MenuData is ShopData)
            {
                ShopData shopData = (ShopData)MenuData;
                // A ShopData without a prefab leaves nothing shown, since the current page was
                // already hidden.
                if (shopData.ShopPrefab == null)
                {
                    Debug.Log(shopData.name + " is empty");
                    return;
                }

                Transform shopType = _menuPools.Find(pooled => pooled.name == shopData.ShopPrefab.name);
                if (shopType != null)
                {
                    shopType.gameObject.SetActive(true);
                }
                else
                {
                    shopType = Instantiate(shopData.ShopPrefab, Shop.transform).transform;
                    // Naming the clone after the prefab lets the pool lookup above find it next
                    // time.
                    shopType.name = shopData.ShopPrefab.name;
                    RectTransform rect = (RectTransform)shopType.transform;
                    // Resets the new page's RectTransform relative to Shop.
                    UtilityFunctions.ResetLocalRectTransform(rect);
                    shopType.gameObject.SetActive(true);

                    _menuPools.Add(shopType);
                }

                CurrentMenu = shopType;

                // Pages without HubMenuBase are shown but receive no menu data.
                HubMenuBase shopMenu = shopType.GetComponent<HubMenuBase>();
                if (shopMenu != null)
                {
                    shopMenu.MenuData = MenuData;
                    shopMenu.ShopMenuUI = this;
                }

                HubEvents.MenuOpened(MenuData.Name);
            }
        }

        protected void DisableCurrentMenu()
        {
            if (CurrentMenu != null)
            {
                CurrentMenu.gameObject.SetActive(false);
                CurrentMenu = null;
            }
        }
		
		public virtual void SetUpgradePageActive(bool value)
		{
            MenuUtilitys.SetMenuActive(HubMenuUpgrade.gameObject, value);
            if (value)
            {
                HubMenuUpgrade.MenuData = MenuData;
                // Registered under the key UpgradeMenu, which is the key removed when the page is
                // turned off.
                MenuManager.Instance.AddMenusToHistory(HubMenuUpgrade.transform, "UpgradeMenu");
            }
            else
            {
                MenuManager.Instance.RemoveMenuFromHistory("UpgradeMenu");
            }
		}
    }
}
