/*
 * World-space hub button that opens a menu, focuses the shop camera and shows a building's level
 * progress. It scales itself in when the active menu is HubMenu or "DailyRewards" and out
 * otherwise, listening to both MenuManager and HubEvents. A click marks MenuData active, opens
 * MenuId after an optional delay and hands MenuData to the opened menu's IMenuData components;
 * closing any menu clears the flag. Tweens run on unscaled time, so they keep going while
 * Time.timeScale is 0.
 */
namespace WelbeVel.Hub
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using WelbeVel.UI;

    public class HubMenuButton : MonoBehaviour, IWorldUITarget
    {
        [MenuName]
        [Header("Button")]
        public string MenuId;

        public float Delay;
        public UIButton Button;
        public Text NameText;
        public Image LevelSlider;

        [Header("Hub Menu")]
        public MenuBaseData MenuData;
        public CameraSetting CameraSetting;

        public bool CloseParentMenu = true;
        public bool SaveMenuToHistory = true;
        /// <summary>
        /// Cached shop camera, searched for in Awake and again in FocusCamera while it is still
        /// null.
        /// </summary>
        protected ShopCamera _shopCamera;

        [MenuName]
        [Header("Tween")]
        public string HubMenu;
        public Ease Ease;
        protected Tween _tweenEnable;
        protected Tween _tweenDisable;

        [Header("Camera")]
        public bool UseCameraFocus = true;
        public float Duration = 0.5f;

        private Tween clickTween;

        #region Core

        /// <summary>
        /// Transform passed along with CameraSetting when the camera is focused.
        /// </summary>
        public Transform Target { get; set; }

        private Tween tween;
        public float timer;
        private Tween levelSliderTween;

        protected virtual void Awake()
        {
            // Takes the first enabled camera that carries a ShopCamera; _shopCamera stays null if
            // none does.
            foreach (var item in Camera.allCameras)
            {
                _shopCamera = item.GetComponent<ShopCamera>();
                if (_shopCamera != null)
                {
                    break;
                }
            }
            if (Button != null)
            {
                Button.onClick.AddListener(OnPointerClick);
            }
            // MenuManager stays subscribed for the object's whole life, while HubEvents are only
            // subscribed while the object is enabled.
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.OnMenuChanged += OnMenuChanged;
            }
            if (MenuData != null)
            {
                // Sets the level slider once at start from the saved level.
                HubEvents_OnBuildingUpdated(MenuData.buildingType, MenuData.SaveData.Level);
            }
        }

        protected virtual void OnEnable()
        {
            HubEvents.OnMenuClosed += MenuClosed;
            HubEvents.OnMenuOpened += OnMenuChanged;
            HubEvents.OnBuildingUpdated += HubEvents_OnBuildingUpdated;
            I2.Loc.LocalizationManager.OnLocalizeEvent += SetLocalizationText;
            SetLocalizationText();
        }

        protected virtual void OnDisable()
        {
            HubEvents.OnMenuClosed -= MenuClosed;
            HubEvents.OnMenuOpened -= OnMenuChanged;
            HubEvents.OnBuildingUpdated -= HubEvents_OnBuildingUpdated;
            I2.Loc.LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        }

        protected void SetLocalizationText()
        {
            if (NameText != null && MenuData != null)
            {
                NameText.text = I2.Loc.ScriptLocalization.Get(MenuData.Name);
            }
        }

        private void HubEvents_OnBuildingUpdated(BuildingType buildingType, int level)
        {
            // Events for other buildings are ignored.
            if (buildingType != MenuData.buildingType)
            {
                return;
            }

            // Any running slider tween is stopped first, so two tweens never drive the fill at
            // once.
            if (levelSliderTween != null)
            {
                levelSliderTween.Kill();
            }
            if (LevelSlider != null)
            {
                LevelSlider.fillAmount = MenuData.GetLevel01();
            }

            // A level that differs from LevelBuffer means an upgrade is in progress. The fill
            // first gets a head start of a quarter of the remaining-time fraction, then tweens
            // linearly to the buffered level's fraction over the remaining build seconds. With
            // GetBuildSecondsLeft01 at 0.4, the fill rises by 0.1 at once.
            if (LevelSlider != null && MenuData.SaveData.Level != MenuData.SaveData.LevelBuffer)
            {
                // LevelSlider is null-checked in the condition of this branch.
                LevelSlider.fillAmount += 0.25f * MenuData.GetBuildSecondsLeft01();

                var secondsleft = MenuData.GetBuildSecondsLeft();
                levelSliderTween = LevelSlider.DOFillAmount(MenuData.GetBuffer01(), secondsleft)
                    .SetEase(Ease.Linear).SetUpdate(true);
            }
        }

        protected virtual void OnDestroy()
        {
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
            }
        }

        #endregion Core

        #region Runtime

        protected virtual void OnMenuChanged(MenuInfo menuInfo)
        {
            OnMenuChanged(menuInfo.Name);
        }

        protected virtual void OnMenuChanged(string menuId)
        {
            // A show request is ignored while a show tween is still playing, so repeated events do
            // not restart it.
            if (menuId == HubMenu || menuId == "DailyRewards")
            {
                if (_tweenEnable == null || !_tweenEnable.IsPlaying())
                {
                    if (_tweenDisable != null)
                    {
                        _tweenDisable.Kill();
                    }

                    gameObject.SetActive(true);

                    // Each button waits 0.2 s per sibling index before scaling, so siblings pop in
                    // one after another; index 3 starts after 0.6 s.
                    _tweenEnable = transform
                        .DOScale(Vector3.one, Duration)
                        .SetEase(Ease)
                        .SetDelay(transform.GetSiblingIndex() * 0.2f)
                        .SetUpdate(true);

                    Button.Interactable = true;
                }
            }
            else if (_tweenDisable == null || !_tweenDisable.IsPlaying() || !_tweenDisable.IsComplete())
            {
                if (_tweenEnable != null)
                {
                    _tweenEnable.Kill();
                }

                _tweenDisable = transform
                    .DOScale(Vector3.zero, Duration)
                    .SetEase(Ease)
                    .SetDelay(transform.GetSiblingIndex() * 0.2f)
                    .SetUpdate(true);

                // The object is deactivated only after it has shrunk to zero.
                _tweenDisable.OnComplete(() => gameObject.SetActive(false));

                Button.Interactable = false;
            }
            else
            {
                Button.Interactable = false;
            }
        }

        #endregion Runtime

        #region Method

        public virtual void OnPointerClick()
        {
            MenuData.Active = true;

            // A second click before Delay has passed replaces the pending open instead of queuing
            // another.
            if (clickTween != null)
            {
                clickTween.Kill();
            }
            if (Delay != 0)
            {
                clickTween = DOVirtual.DelayedCall(Delay, OpenMenu).SetUpdate(true);
            }
            else
            {
                OpenMenu();
            }

            if (UseCameraFocus)
            {
                FocusCamera();
            }
            // With a non-zero Delay, this event is raised before the menu actually opens.
            HubEvents.MenuOpened(MenuId);

            // The button stays non-interactive until a later menu change scales it back in.
            Button.Interactable = false;
        }

        protected void OpenMenu()
        {
            var info = MenuManager.Instance.GetMenuInfo(MenuId);
            if (info != null && info.MenuRect != null)
            {
                // Every IMenuData component on the menu's root gets this button's MenuData before
                // the menu opens, so the opened menu works on this button's data.
                var genericData = info.MenuRect.GetComponents<IMenuData>();
                foreach (var item in genericData)
                {
                    item.MenuData = MenuData;
                }
            }

            MenuManager.Instance.OpenMenu(MenuId, CloseParentMenu, SaveMenuToHistory);
        }

        public virtual void FocusCamera()
        {
            if (_shopCamera == null)
            {
                _shopCamera = FindObjectOfType<ShopCamera>();
            }
            if (_shopCamera != null)
            {
                _shopCamera.SetCameraSettings(CameraSetting, Target);
            }
        }

        /// <summary>
        /// Any menu closing clears Active; the id is not checked.
        /// </summary>
        private void MenuClosed(string id)
        {
            MenuData.Active = false;
        }

        #endregion Method
    }
}
