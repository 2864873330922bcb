/*
 * Ship equipment key that reports selection to the ShipItemCardManager: Select and Deselect run
 * the base behaviour, then forward this key and its item so the comparison cards follow selection.
 * Switching and attaching use the base behaviour only when SwitchPopup is unset; otherwise they
 * just log.
 */
using WelbeVel.UI.SK;
using UnityEngine;

#region UIScripts

namespace WelbeVel.UI
{
	public class ShipKey : KeySwitch<ShipEquipment>
	{
		[EnumFlagAttribute]
		public EquipmentType EquipmentType;

		
		/// <summary>
		/// Add this to the key for special actions for the keys.
		/// There is where the main popup should function.
		/// </summary>
		public GameObject SwitchPopup;

		#region Methods

		public override void SolveSwitchingWithKey(KeyDrag<ShipEquipment> p_keyToSwitchWith)
		{
			if (SwitchPopup == null)
				base.SolveSwitchingWithKey(p_keyToSwitchWith);

			else
			{
				Debug.LogError("Lets get to it.");
			}
		}


		public override void SolveAttachToSlot(SlotDrag<ShipEquipment> p_slotToAttachTo)
		{
			if (SwitchPopup == null)
				base.SolveAttachToSlot(p_slotToAttachTo);
			
			else
			{
				Debug.LogError("Show popup!");
			}
		}

		#endregion


		#region Overrides

		#region Init

		/// <summary>
		/// Found once in InitKey. Select and Deselect call it without a null check, so a manager
		/// must exist by then.
		/// </summary>
		ShipItemCardManager test;

		protected override void InitKey()
		{
			base.InitKey();

			// To test reuse current book menu.
			test = FindObjectOfType<ShipItemCardManager>();
		}

		#endregion

		#region Select

		public override void Select()
		{
			base.Select();

			test.SolveSelection(this, item, DragMenuID);
		}

		public override void Deselect()
		{
			base.Deselect();

			test.SolveDeselection(this, item, DragMenuID);
		}

		#endregion

		/// <summary>
		/// Several selected keys resolve to selecting this key.
		/// </summary>
		public override void SolveKeySelectInteraction(System.Collections.Generic.List<KeyDrag<ShipEquipment>> p_keys)
		{
			Select();
		}

		#endregion
	}
}
#endregion
