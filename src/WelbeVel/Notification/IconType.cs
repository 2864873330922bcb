/*
 * Six notification icon choices, with DefaultIcon at 0 as the default value.
 */
using UnityEngine;

namespace WelbeVel.Notification
{
    public enum IconType{ DefaultIcon, MineIcon, ShipIcon, TreasureIcon, SpinWheelIcon, GoldIcon }
}
