#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.UI;

#endregion

namespace WelbeVel.Garage {
	/// <summary>
	/// A next/previous carousel over spawned items (the shipyard's ships). Items marked
	/// ShouldSkipInMenu are passed over. Each carousel registers under its GameObject's name, so
	/// other screens reach it with GetInstance (the shipyard is "Shop").
	/// </summary>
	public abstract class ItemSelect<T> : MonoBehaviour, IMenuOpen where T : MonoBehaviour {
		private static readonly Dictionary<string, ItemSelect<T>> instances = new Dictionary<string, ItemSelect<T>> ();

		[Header("Item Select")]
		public Transform ItemParent;
		public Transform FocusPoint;
		public bool ResetFocusPoint;
		public UIButton NextButton;
		public UIButton PreviousButton;

		public List<T> Items;

		/// <summary>
		/// Raised whenever the shown item changes or its data is refreshed.
		/// </summary>
		public event Action OnItemChanged;
		/// <summary>
		/// Raised by SpawnShopItems once the items exist.
		/// </summary>
		public Action OnSpawnShopItems;

		protected int _currentItemIndex;

		public int CurrentItemIndex {
			get { return _currentItemIndex; }
		}

		/// <summary>
		/// The shown item, or null before the items exist.
		/// </summary>
		public T CurrentItem {
			get { return GetItem (_currentItemIndex); }
		}

		/// <summary>
		/// The carousel registered under that name, or null.
		/// </summary>
		public static ItemSelect<T> GetInstance(string name) {
			ItemSelect<T> instance;
			if (name != null && instances.TryGetValue (name, out instance) && instance != null) {
				return instance;
			}
			return null;
		}

		protected virtual void Awake() {
			instances[gameObject.name] = this;
		}

		/// <summary>
		/// Spawns the items; the current one is shown on the next frame, once every Start (the
		/// derived menu's and its listeners') has run.
		/// </summary>
		protected virtual void Start() {
			Items = SpawnShopItems () ?? new List<T> ();
			ShowItems ();
			StartCoroutine (ShowFirstItem ());
		}

		private IEnumerator ShowFirstItem() {
			yield return null;
			if (Items.Count > 0) {
				ShowItem (Mathf.Clamp (_currentItemIndex, 0, Items.Count - 1));
			}
		}

		protected virtual void OnEnable() {
			if (NextButton != null) {
				NextButton.onClick.AddListener (Next);
			}
			if (PreviousButton != null) {
				PreviousButton.onClick.AddListener (Previous);
			}
		}

		protected virtual void OnDisable() {
			if (NextButton != null) {
				NextButton.onClick.RemoveListener (Next);
			}
			if (PreviousButton != null) {
				PreviousButton.onClick.RemoveListener (Previous);
			}
		}

		protected virtual void OnDestroy() {
			ItemSelect<T> registered;
			if (instances.TryGetValue (gameObject.name, out registered) && registered == this) {
				instances.Remove (gameObject.name);
			}
		}

		/// <summary>
		/// Creates the items; the base finds them under ItemParent.
		/// </summary>
		protected virtual List<T> SpawnShopItems() {
			List<T> list = new List<T> ();
			if (ItemParent != null) {
				for (int i = 0; i < ItemParent.childCount; i++) {
					T item = ItemParent.GetChild (i).GetComponent<T> ();
					if (item != null) {
						list.Add (item);
					}
				}
			}
			if (OnSpawnShopItems != null) {
				OnSpawnShopItems ();
			}
			return list;
		}

		/// <summary>
		/// Shows every item; derived carousels may show only the current one.
		/// </summary>
		protected virtual void ShowItems() {
			for (int i = 0; i < Items.Count; i++) {
				Items[i].gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Makes the item at index the current one.
		/// </summary>
		protected virtual void ShowItem(int index) {
			if (Items == null || index < 0 || index >= Items.Count) {
				return;
			}
			_currentItemIndex = index;
			if (ResetFocusPoint) {
				ResetFocus ();
			}
			RaiseItemChanged ();
		}

		/// <summary>
		/// Called when the menu opens: shows the current item again.
		/// </summary>
		public virtual void MenuOpen() {
			ShowItem (_currentItemIndex);
		}

		/// <summary>
		/// Moves the focus point (where the camera looks) onto the current item.
		/// </summary>
		public void ResetFocus() {
			T item = CurrentItem;
			if (FocusPoint != null && item != null) {
				FocusPoint.position = item.transform.position;
			}
		}

		public T GetItem() {
			return GetItem (_currentItemIndex);
		}

		public T GetItem(int index) {
			if (Items == null || index < 0 || index >= Items.Count) {
				return null;
			}
			return Items[index];
		}

		/// <summary>
		/// Highlights (select) or clears the item at index; isCurrent marks the item in use.
		/// </summary>
		public void SelectItem(int index, bool select, bool isCurrent) {
			T item = GetItem (index);
			if (item == null) {
				return;
			}

			IGarageItem garageItem = item as IGarageItem;
			if (garageItem != null) {
				if (select) {
					garageItem.OnSelect (isCurrent, index);
				} else {
					garageItem.OnDeselect ();
				}
			} else {
				item.gameObject.SetActive (select);
			}
		}

		/// <summary>
		/// The building behind the carousel was upgraded: the current item's data is refreshed.
		/// </summary>
		protected void ItemChanged(BuildingType buildingType) {
			RaiseItemChanged ();
		}

		public void Next() {
			Step (1);
		}

		public void Previous() {
			Step (-1);
		}

		/// <summary>
		/// Moves to the next item in that direction (wrapping), passing over items to skip. Stays
		/// put when every other item is skipped.
		/// </summary>
		private void Step(int direction) {
			if (Items == null || Items.Count == 0) {
				return;
			}
			int index = _currentItemIndex;
			for (int i = 0; i < Items.Count; i++) {
				index = (index + direction + Items.Count) % Items.Count;
				if (!ShouldSkip (Items[index])) {
					ShowItem (index);
					return;
				}
			}
		}

		private static bool ShouldSkip(T item) {
			GaragePlayer garagePlayer = item as GaragePlayer;
			return garagePlayer != null && garagePlayer.ShouldSkipInMenu;
		}

		private void RaiseItemChanged() {
			if (OnItemChanged != null) {
				OnItemChanged ();
			}
		}
	}
}
