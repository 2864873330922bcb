using System;

namespace WelbeVel.UI.SK
{
    /// <summary>
    /// One registration group of slots and keys (a DragMenuID), named in SlotAndKeyManager.Names.
    /// </summary>
    [Serializable]
    public class SlotAndKeyGroup
    {
        public string Name;

        public SlotAndKeyGroup(string p_name)
        {
            Name = p_name;
        }
    }
}
