using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// Holds the slot-and-key registration groups of the scene and the shared move timings.
    /// </summary>
    public class SlotAndKeyManager : Singleton<SlotAndKeyManager>
    {
        /// <summary>
        /// The registration ids (DragMenuIDs); the first is the default group.
        /// </summary>
        public string[] Names = new string[0];
        /// <summary>
        /// Seconds a key takes to move to its place in a slot.
        /// </summary>
        public float DefaultMoveTime = 0.25f;
        /// <summary>
        /// Fraction of the move time between two keys lining up one after another.
        /// </summary>
        public float RefreshMultiplier = 0.2f;

        protected Dictionary<string, SlotAndKeyGroup> _groups = new Dictionary<string, SlotAndKeyGroup>();

        /// <summary>
        /// Index of the id in Names, or -1.
        /// </summary>
        public int GetGroupIndex(string p_id)
        {
            return Array.IndexOf(Names, p_id);
        }

        /// <summary>
        /// The group of a registered id, or null for an id not in Names.
        /// </summary>
        public SlotAndKeyGroup GetGroup(string p_id)
        {
            if (p_id == null || GetGroupIndex(p_id) < 0)
                return null;

            SlotAndKeyGroup group;
            if (!_groups.TryGetValue(p_id, out group))
            {
                group = new SlotAndKeyGroup(p_id);
                _groups.Add(p_id, group);
            }
            return group;
        }

        /// <summary>
        /// The ids of the manager in the scene, for the RegistrationID popup.
        /// </summary>
        public static string[] GetRegistrationIds()
        {
            SlotAndKeyManager manager = FindObjectOfType<SlotAndKeyManager>();
            return manager != null ? manager.Names : new string[0];
        }
    }
}
