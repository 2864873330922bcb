/*
 * Keeps a UI marker for each registered world object and moves it each LateUpdate to where
 * MainCamera sees that object. RegisterItem creates the marker from the object's UIPrefab under
 * this transform, hidden at first, and points an IWorldUITarget at the object. EnableItem and
 * RemoveItem find entries by world object. Each LateUpdate drops entries whose marker or owner is
 * gone, places markers for objects in front of the camera and hides the others, then reorders
 * siblings by distance.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI
{
    public class WorldItemsUIDrawer : MonoBehaviour
    {
        //------------------------------------------
        public static WorldItemsUIDrawer _instance;
        /// <summary>
        /// Found lazily in the scene when no instance has been set yet.
        /// </summary>
        public static WorldItemsUIDrawer Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = FindObjectOfType<WorldItemsUIDrawer>();
                }
                return _instance;
            }
        }
        //------------------------------------------

        protected List<UIObject> _UIObjects = new List<UIObject>();
        public Camera HudCamera;
        public Camera MainCamera;

        protected Canvas _canvas;

        protected virtual void Awake()
        {
            // The first drawer to wake claims the instance, unless the getter has already found
            // one.
            if (_instance == null)
            {
                _instance = this;
            }

            _canvas = GetComponentInParent<Canvas>();
        }

        //------------------------------------------

        public void RegisterItem(IWorldUIObject worldUIObject)
        {
            UIObject temp = new UIObject();

            temp.WorldUIObject = worldUIObject;
            temp.UIRect = Instantiate(worldUIObject.UIPrefab, transform).transform as RectTransform;

            // The entry is added only when the prefab copy's root is a RectTransform.
            if (temp.UIRect == null)
            {
                return;
            }

            temp.UIRect.localScale = Vector3.one;
            temp.UIRect.rotation = Quaternion.identity;
            temp.UIRect.anchoredPosition = Vector2.zero;

            // Hidden until LateUpdate or EnableItem shows it.
            temp.UIRect.gameObject.SetActive(false);

            IWorldUITarget worldUITarget = temp.UIRect.GetComponent<IWorldUITarget>();
            if (worldUITarget != null)
            {
                worldUITarget.Target = worldUIObject.ObjTransform;
            }

            _UIObjects.Add(temp);
        }

        //------------------------------------------

        public void EnableItem(IWorldUIObject worldUIObject, bool value)
        {
            UIObject temp = _UIObjects.Find(a => a.WorldUIObject == worldUIObject);

            if (temp != null)
            {
                temp.UIRect.gameObject.SetActive(value);
            }
        }

        //------------------------------------------

        public void RemoveItem(IWorldUIObject worldUIObject)
        {
            int index = _UIObjects.FindIndex(a => a.WorldUIObject == worldUIObject);

            if (index != -1)
            {
                if (_UIObjects[index].UIRect != null)
                {
                    Destroy(_UIObjects[index].UIRect.gameObject);
                }
                _UIObjects.RemoveAt(index);
            }
        }
        
        //------------------------------------------

        protected virtual void LateUpdate()
        {
            for (int i = 0; i < _UIObjects.Count; i++)
            {
                UIObject uiObject = _UIObjects[i];
                if(uiObject == null || uiObject.UIRect == null || uiObject.WorldUIObject == null)
                {
                    _UIObjects.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the entry that shifted into slot i from
                    // being skipped.
                    i--;
                    continue;
                }

                Vector3 viewportPosition = MainCamera.WorldToViewportPoint(uiObject.WorldUIObject.ObjTransform.position);
                // Setting z to the canvas plane distance places the marker on the canvas plane
                // when converted back.
                viewportPosition.z = _canvas.planeDistance;

                Vector3 toTarget = MainCamera.transform.position - uiObject.WorldUIObject.ObjTransform.position;
                // This is the in-front test. With the camera at the origin facing +z and the
                // object at (0,0,10), toTarget is (0,0,-10), the dot product is -10, and the
                // marker shows.
                if (Vector3.Dot(toTarget, MainCamera.transform.rotation * Vector3.forward) < 0)
                {
                    // Squared distance is updated only for visible markers; hidden ones keep their
                    // last value.
                    uiObject.dist = Vector3.SqrMagnitude(toTarget);

                    // Without a HudCamera the result is in screen pixels; with one it is a world
                    // point on that camera's canvas plane.
                    uiObject.UIRect.position = HudCamera == null ? MainCamera.ViewportToScreenPoint(viewportPosition) : HudCamera.ViewportToWorldPoint(viewportPosition);
                    uiObject.UIRect.gameObject.SetActive(true);
                }
                else
                {
                    uiObject.UIRect.gameObject.SetActive(false);
                }
            }

            int count = 0;
            // Farthest first: distances 100, 25 and 4 get sibling indices 0, 1 and 2, so nearer
            // markers draw on top.
            foreach(UIObject uiObject in _UIObjects.OrderByDescending(x => x.dist))
            {
                uiObject.UIRect.SetSiblingIndex(count);
                count++;
            }
        }

        protected class UIObject
        {
            public IWorldUIObject WorldUIObject;
            public RectTransform UIRect;
            public float dist;
        }
    }
}
