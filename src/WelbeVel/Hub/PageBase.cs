/*
 * Base for hub pages bound to a MenuBaseData. Init runs once on the first non-null data, and
 * MenuUpdate runs on enable and whenever the data, the account or the language changes.
 * Subscriptions follow the enable state, so a disabled page receives no updates.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
	public abstract class PageBase : MonoBehaviour, IMenuData
	{
		private MenuBaseData            _menuData;
		private bool                    _initialized;

		public MenuBaseData MenuData { get { return _menuData; } set { SetMenuData(value); } }

		/// <summary>
		/// Refreshes at once on enable because changes made while disabled were not received.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (_menuData != null)
			{
				_menuData.OnDataChange   += MenuUpdate;
				MenuUpdate();
			}
			if (Account.Instance != null)
				Account.Instance.OnChanged += MenuUpdate;
			EventManager.OnLanguageChanged += MenuUpdate;
		}

		protected virtual void OnDisable()
		{
			if (_menuData != null)
			{
				_menuData.OnDataChange   -= MenuUpdate;
			}
			if (Account.Instance != null)
				Account.Instance.OnChanged -= MenuUpdate;
			EventManager.OnLanguageChanged -= MenuUpdate;
		}

		/// <summary>
		/// Unhooks the old data, and hooks the new data only when active because OnEnable hooks it
		/// otherwise. Init runs before the first MenuUpdate, assigning the same data again does not
		/// refresh, and assigning null just unhooks.
		/// </summary>
		protected virtual void SetMenuData(MenuBaseData MenuData)
		{
			if (_menuData != null)
			{
				_menuData.OnDataChange   -= MenuUpdate;
			}
			if (MenuData != null && MenuData != _menuData)
			{
				MenuDataSwitched(_menuData, MenuData);
			}
			MenuBaseData oldData = _menuData;
			_menuData            = MenuData;
			if (MenuData != null && isActiveAndEnabled)
			{
				MenuData.OnDataChange += MenuUpdate;
			}
			if (MenuData != null)
			{
				if (!_initialized)
				{
					_initialized = true;
					Init();
				}
				if (oldData != MenuData)
				{
					MenuUpdate();
				}
			}
		}

		protected virtual void Init()
		{
		}

		protected virtual void MenuUpdate()
		{
		}

		protected virtual void MenuDataSwitched(MenuBaseData oldData, MenuBaseData newData)
		{
		}
	}
}
