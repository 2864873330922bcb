/*
 * Mirrors the mission map combat timer in the UI. Each timer update sets the bar fill to the given
 * value. All combat icons are shown while the value is positive and turned transparent at zero or
 * below. The icons also start transparent whenever the component is enabled, so none show before
 * the first update.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

namespace MissionMap
{
    public class CombatTimer : MonoBehaviour
    {
        public Image combatTimerBar;
        public Image[] combatIcons;


        Color colorTransparent = new Color(1, 1, 1, 0);
        Color colorVisible = Color.white;

        void OnEnable()  
        {
            MissionMapEvents.OnUpdateCombatTimer += OnUpdateCombatTimer;

            for (int i = 0; i < combatIcons.Length; i++)
            {
                combatIcons[i].color = colorTransparent;
            }
        }

        void OnDisable() { MissionMapEvents.OnUpdateCombatTimer -= OnUpdateCombatTimer; }


        private void OnUpdateCombatTimer(float time)
        {
            // Image clamps fillAmount to 0..1, so a negative time shows an empty bar.
            combatTimerBar.fillAmount = time;

            if (time <= 0)
            {
                for (int i = 0; i < combatIcons.Length; i++)
                {
                    combatIcons[i].color = colorTransparent;
                }

                return;
            }

            for (int i = 0; i < combatIcons.Length; i++)
            {
                combatIcons[i].color = colorVisible;
            }
        }
    }
}
