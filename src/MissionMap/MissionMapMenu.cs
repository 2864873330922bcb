using UnityEngine;

namespace MissionMap
{
	/// <summary>
	/// Base of the sea-map yes/no panels (return to port, engage combat). Opening shows MenuRoot
	/// and pauses the map; the derived panel decides what Yes and No do.
	/// </summary>
	public abstract class MissionMapMenu : MonoBehaviour
	{
		public GameObject MenuRoot;

		public virtual void OnOpenMenu()
		{
			if (MenuRoot != null)
			{
				MenuRoot.SetActive(true);
			}

			MissionMapEvents.OpenMenu();
		}

		/// <summary>
		/// Opened for a ship (the combat target).
		/// </summary>
		public virtual void OnOpenMenu(Transform target)
		{
			OnOpenMenu();
		}

		public virtual void OnMenuYes()
		{
			if (MenuRoot != null)
			{
				MenuRoot.SetActive(false);
			}
		}

		public virtual void OnMenuNo()
		{
			if (MenuRoot != null)
			{
				MenuRoot.SetActive(false);
			}

			MissionMapEvents.CloseMenu();
		}
	}
}
