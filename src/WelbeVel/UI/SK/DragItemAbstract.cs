/*
 * Base asset holding an item's name, identifiers, set, visuals, ownership flag and reinforce
 * value; by default its equip rule answers Attach.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI.SK
{
    public abstract class DragItemAbstract : ScriptableObject
    {
        public string Name;
        public string Guid;
        public string Set;
        public Graphic Graphic;
        public Sprite sprite;
        public bool Owned;
        public float Reinforce;

        public virtual KeyInteraction EquipRestrictions()
        {
            return KeyInteraction.Attach ;
        }
    }
}
