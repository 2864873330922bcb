/*
 * Yes/no menu opened by the combat-start event. Yes restores normal time scale and loads the
 * gameplay scene; No hides the menu and raises CloseMenu.
 */
using UnityEngine;

namespace MissionMap
{
    public class MissionMapCombat : MissionMapMenu
    {
        private void OnEnable()
        {
            MissionMapEvents.OnStartCombat += OnOpenMenu;
        }

        private void OnDisable()
        {
            MissionMapEvents.OnStartCombat -= OnOpenMenu;
        }

        public override void OnMenuYes()
        {
            EventManager.ChangeTimeScale(1f, true);
            WelbeVel.Singleton<LoadInScenes>.Instance.LoadGameplay();
        }

        public override void OnMenuNo()
        {
            MenuRoot.SetActive(false);
            MissionMapEvents.CloseMenu();
        }
    }
}
