using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hull data shared by player and enemy ships: display name and flag, where the anchor hangs, and
/// which gun slots the hull has.
/// </summary>
[CreateAssetMenu(fileName = "ShipData", menuName = "Warships/ShipData", order = 1)]
public class ShipDataObject : ScriptableObject
{
    public string UIFriendlyName;
    public Sprite UIFlag;

    public AnchorPoint Anchor = new AnchorPoint();

    public List<GunSlot> GunSlots = new List<GunSlot>();

    /// <summary>
    /// Local pose of the anchor point on the hull.
    /// </summary>
    [Serializable]
    public class AnchorPoint
    {
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
    }

    /// <summary>
    /// A gun position of the hull.
    /// </summary>
    [Serializable]
    public class GunSlot
    {
        public SlotType SlotType;
    }
}
