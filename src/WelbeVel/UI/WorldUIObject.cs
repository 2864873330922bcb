/*
 * Ties a world object to a WorldItemsUIDrawer marker. Awake registers it, OnEnable and OnDisable
 * show and hide the marker, and OnDestroy removes it. Unity runs Awake before OnEnable, so the
 * entry exists when EnableItem first looks for it.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public class WorldUIObject : MonoBehaviour, IWorldUIObject
    {
        [SerializeField]
        protected GameObject _UIPrefab;
        public GameObject UIPrefab
        {
            get
            {
                return _UIPrefab;
            }
        }

        protected Transform _transform;
        public Transform ObjTransform
        {
            get
            {
                return _transform;
            }
        }

        protected void Awake()
        {
            // Cached before registering, because RegisterItem hands ObjTransform to the marker's
            // target.
            _transform = transform;

            WorldItemsUIDrawer.Instance.RegisterItem(this);
        }

        protected virtual void OnEnable()
        {
            WorldItemsUIDrawer.Instance.EnableItem(this, true);
        }

        protected virtual void OnDisable()
        {
            // The getter returns null when no drawer is left in the scene.
            if (WorldItemsUIDrawer.Instance != null)
            {
                WorldItemsUIDrawer.Instance.EnableItem(this, false);
            }
        }

        /// <summary>
        /// The marker is removed when this object is destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (WorldItemsUIDrawer.Instance != null)
            {
                WorldItemsUIDrawer.Instance.RemoveItem(this);
            }
        }
    }
}
