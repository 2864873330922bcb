using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// Press feedback: tints the graphic while held or selected, back to its colour on release.
    /// </summary>
    public class ColorTint : MonoBehaviour
    {
        /// <summary>
        /// The graphic to tint; this object's own graphic when left empty.
        /// </summary>
        public Graphic Graphic;
        public Color DownColor = new Color(0.78f, 0.78f, 0.78f, 1f);

        protected Color _upColor = Color.white;

        protected virtual void Awake()
        {
            if (Graphic == null)
            {
                Graphic = GetComponent<Graphic>();
            }
            if (Graphic != null)
            {
                _upColor = Graphic.color;
            }
        }

        public void SetDown()
        {
            if (Graphic != null)
            {
                Graphic.color = DownColor;
            }
        }

        public void SetUp()
        {
            if (Graphic != null)
            {
                Graphic.color = _upColor;
            }
        }
    }
}
