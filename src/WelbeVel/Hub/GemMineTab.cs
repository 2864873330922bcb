/*
 * Tunable gem amount and maximum hours for the gem mine menu.
 */
namespace WelbeVel.Hub
{
    using UnityEngine;

    public class GemMineTab : MenuTab
    {
        public int GemAmount = 5;
        public long MaxHours = 24;
    }
}
