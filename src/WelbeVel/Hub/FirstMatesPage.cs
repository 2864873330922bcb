/*
 * Lists one CommanderUI per commander in the database, as children of Content. The first time menu
 * data is assigned, the entries are instantiated from the prefab. Later assignments of different
 * data only re-bind the existing entries, and assigning the same data does nothing.
 */
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.Hub {
	public class FirstMatesPage : MonoBehaviour , IMenuData {


		#region Public Variables

		public Transform Content;
		public CommanderUI FirstMatesPrefab;

		#endregion Public Variables
		protected MenuBaseData _menuData;
		protected CommanderUI[] _commanderUIs;

		#region Public Methods

		public MenuBaseData MenuData {
			get {
				return _menuData;
			}
			set {
				SetMenuData(value);
			}
		}
		protected virtual void SetMenuData(MenuBaseData MenuData) {
			if(_menuData == null) {
				_menuData = MenuData;
				// The list is built only once, so commanders added to the database later do not
				// appear.
				CreateFirstMatesList();
			} else if(MenuData != _menuData) {
				_menuData = MenuData;
				for(int i = 0; i < _commanderUIs.Length; i++) {
					_commanderUIs[i].SetCommanderUI(i, MenuData);
				}
			}
		}

		protected virtual void CreateFirstMatesList() {
			var commanders = Database.Instance.Commanders;
			_commanderUIs =  new CommanderUI[commanders.Count];

			for(int i = 0; i < commanders.Count; ++i) {
				var firstMate = Instantiate(FirstMatesPrefab.gameObject, Content).transform;
				RectTransform firstMateRect = (RectTransform)firstMate.transform;
				// Resets the rect after parenting so each copy lines up with the Content layout.
				firstMateRect.ResetLocalRectTransform();
				firstMate.gameObject.SetActive(true);

				var commanderUI = firstMate.GetComponent<CommanderUI>();
				// The index matches the commander's position in Database.Instance.Commanders.
				commanderUI.SetCommanderUI( i, MenuData);

				_commanderUIs[i] = commanderUI;


			}

		}





		#endregion Public Methods
	}
}
