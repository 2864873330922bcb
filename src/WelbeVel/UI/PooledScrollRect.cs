using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// A vertical scroll list that keeps only enough rows for the visible area and sets them up
    /// again with other entries as the content moves.
    /// </summary>
    public abstract class PooledScrollRect<TData, TElem> : MonoBehaviour where TElem : PooledScrollRectElement<TData>
    {
        public TElem Template;
        /// <summary>
        /// Height of one row.
        /// </summary>
        public float ElementSize = 100f;
        public List<TElem> ActiveElements = new List<TElem>();

        protected List<TData> _scrollListData = new List<TData>();
        protected ScrollRect _scrollRect;
        protected int _totalNumElements;
        protected int numElementsVisibleInScrollArea;
        protected Vector3 _lastContentPosition;

        protected virtual void Start()
        {
            Initialize();
        }

        public virtual void Initialize()
        {
            _scrollRect = GetComponent<ScrollRect>();
            RectTransform view = transform as RectTransform;
            float viewSize = view != null ? view.sizeDelta.y : 0f;
            // One row more than fits, so a row scrolling in is ready before it shows.
            numElementsVisibleInScrollArea = ElementSize > 0f ? Mathf.CeilToInt(viewSize / ElementSize) + 1 : 1;
        }

        public abstract void OnSelected(TElem element);

        /// <summary>
        /// Called after the rows have been set up again.
        /// </summary>
        public abstract void OnRefresh();

        /// <summary>
        /// Makes as many rows as the data and the view need, and sizes the content to the data.
        /// </summary>
        protected void RefreshElements()
        {
            if (_scrollRect == null)
            {
                Initialize();
            }
            _totalNumElements = _scrollListData.Count;
            int needed = Mathf.Min(numElementsVisibleInScrollArea, _totalNumElements);

            while (ActiveElements.Count < needed)
            {
                TElem element = Instantiate(Template);
                element.transform.SetParent(_scrollRect.content, false);
                element.gameObject.SetActive(true);
                element.SetCallback(part => OnSelected((object)part as TElem));
                ActiveElements.Add(element);
            }
            while (ActiveElements.Count > needed)
            {
                TElem element = ActiveElements[ActiveElements.Count - 1];
                ActiveElements.RemoveAt(ActiveElements.Count - 1);
                Destroy(element.gameObject);
            }

            RectTransform content = _scrollRect.content;
            content.sizeDelta = new Vector2(content.sizeDelta.x, _totalNumElements * ElementSize);
        }

        /// <summary>
        /// Puts each row at the entry the content's scroll position brings into view.
        /// </summary>
        protected void ScrollMoved(Vector2 position)
        {
            if (_scrollRect == null)
                return;

            _lastContentPosition = _scrollRect.content.localPosition;
            int maxFirst = Mathf.Max(0, _totalNumElements - ActiveElements.Count);
            int first = ElementSize > 0f ? Mathf.Clamp(Mathf.FloorToInt(_lastContentPosition.y / ElementSize), 0, maxFirst) : 0;

            for (int i = 0; i < ActiveElements.Count; i++)
            {
                int placement = first + i;
                TElem element = ActiveElements[i];
                element.Setup(placement, _scrollListData);
                element.transform.localPosition = new Vector3(0f, -placement * ElementSize, 0f);
            }
            OnRefresh();
        }

        protected virtual void LateUpdate()
        {
            if (_scrollRect != null && _scrollRect.content.localPosition != _lastContentPosition)
            {
                ScrollMoved(_scrollRect.content.localPosition);
            }
        }
    }
}
