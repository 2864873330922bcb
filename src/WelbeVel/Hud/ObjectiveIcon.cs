using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hud
{
    /// <summary>
    /// Marks a world object on the HUD: HudObjective places UIIcon on screen (or on the screen
    /// edge with an arrow pointing out) and shows the distance. The icon registers itself with
    /// HudObjective while enabled.
    /// </summary>
    public class ObjectiveIcon : MonoBehaviour
    {
        public Graphic UIIcon;
        /// <summary>
        /// Kept clear of the screen edge by this much, in canvas units.
        /// </summary>
        public Vector2 ScreenOffset;
        public Graphic Arrow;
        public Text DistanceText;
        /// <summary>
        /// Distance of the text from the icon's centre.
        /// </summary>
        public float TextOffset = 40f;

        protected virtual void OnEnable()
        {
            if (HudObjective.Instance != null)
            {
                HudObjective.Instance.RegisterIcon(this);
            }
        }

        protected virtual void OnDisable()
        {
            if (HudObjective.Instance != null && UIIcon != null)
            {
                HudObjective.Instance.RemoveIcon(this);
            }
        }

        public void SetArrowActive(bool active)
        {
            if (Arrow != null)
            {
                Arrow.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// The icon sits at that edge of the screen, so the text goes on the inner side of it.
        /// </summary>
        public void SetTextAlignment(Alignment alignment)
        {
            if (DistanceText == null)
                return;

            Vector3 position;
            switch (alignment)
            {
                case Alignment.Left:
                    position = new Vector3(TextOffset, 0f, 0f);
                    break;
                case Alignment.Right:
                    position = new Vector3(-TextOffset, 0f, 0f);
                    break;
                case Alignment.Top:
                    position = new Vector3(0f, -TextOffset, 0f);
                    break;
                case Alignment.Bottem:
                    position = new Vector3(0f, TextOffset, 0f);
                    break;
                default:
                    position = Vector3.zero;
                    break;
            }
            DistanceText.transform.localPosition = position;
        }

        public void SetArrowRotation(float degrees)
        {
            if (Arrow != null)
            {
                Arrow.transform.localEulerAngles = new Vector3(0f, 0f, degrees);
            }
        }

        /// <summary>
        /// Shows the distance rounded to whole units, e.g. "125M".
        /// </summary>
        public void SetUnit(string unit, float distance)
        {
            if (DistanceText != null)
            {
                DistanceText.text = Mathf.RoundToInt(distance) + unit;
            }
        }
    }
}
