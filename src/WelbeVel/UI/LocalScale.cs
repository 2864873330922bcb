using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Press feedback: scales the element down while held or selected, back up on release.
    /// </summary>
    public class LocalScale : MonoBehaviour
    {
        public float DownScale = 0.9f;

        protected Vector3 _upScale = Vector3.one;

        protected virtual void Awake()
        {
            _upScale = transform.localScale;
        }

        public void SetDown()
        {
            transform.localScale = _upScale * DownScale;
        }

        public void SetUp()
        {
            transform.localScale = _upScale;
        }
    }
}
