/*
 * Opens the shared menu when the hub is entered; confirming restores a time scale of 1 and calls
 * LoadInScenes.LoadMenu, while declining hides the menu and raises CloseMenu.
 */
namespace MissionMap
{
	public class MissionMapPort : MissionMapMenu
	{
		private void OnEnable()
		{
			MissionMapEvents.OnEnterHub += OnOpenMenu;
		}

		private void OnDisable()
		{
			MissionMapEvents.OnEnterHub -= OnOpenMenu;
		}

		public override void OnMenuYes()
		{
			EventManager.ChangeTimeScale(1.0f, true);
			LoadInScenes.Instance.LoadMenu();
		}

		public override void OnMenuNo()
		{
			MenuRoot.SetActive(false);
			MissionMapEvents.CloseMenu();
		}
	}
}
