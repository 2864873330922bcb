// Stand-in for Unity's UnityEngine.UI.ScrollRect: drags move the content along the allowed axes, and the normalized positions place it within the viewport.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStart;
        Vector2 m_ContentStart;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        RectTransform ViewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        // How far the content can travel along an axis (content size beyond the viewport's).
        float Travel(int axis)
        {
            if (content == null || ViewRect == null)
                return 0f;
            return content.rect.size[axis] - ViewRect.rect.size[axis];
        }

        /// <summary>0 = left end shown, 1 = right end shown (content pivoted at its left edge).</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                float travel = Travel(0);
                if (travel <= 0f)
                    return 0f;
                return Mathf.Clamp01(-content.anchoredPosition.x / travel);
            }
            set
            {
                if (content == null)
                    return;
                float travel = Mathf.Max(0f, Travel(0));
                Vector2 p = content.anchoredPosition;
                p.x = -Mathf.Clamp01(value) * travel;
                SetContent(p);
            }
        }

        /// <summary>1 = top shown, 0 = bottom shown (content pivoted at its top edge, as scroll lists are).</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float travel = Travel(1);
                if (travel <= 0f)
                    return content != null && content.anchoredPosition.y > 0f ? 0f : 1f;
                return Mathf.Clamp01(1f - content.anchoredPosition.y / travel);
            }
            set
            {
                if (content == null)
                    return;
                float travel = Mathf.Max(0f, Travel(1));
                Vector2 p = content.anchoredPosition;
                p.y = (1f - Mathf.Clamp01(value)) * travel;
                SetContent(p);
            }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        void SetContent(Vector2 position)
        {
            if (content.anchoredPosition == position)
                return;
            content.anchoredPosition = position;
            onValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null)
                return;
            m_Velocity = Vector2.zero;
            m_PointerStart = eventData.position;
            m_ContentStart = content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>Moves the content by the pointer's travel since the drag began, on the axes allowed.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || content == null)
                return;
            Vector2 target = m_ContentStart + (eventData.position - m_PointerStart);
            Vector2 current = content.anchoredPosition;
            if (!horizontal)
                target.x = current.x;
            if (!vertical)
                target.y = current.y;
            float dt = Time.unscaledDeltaTime;
            if (dt > 0f)
                m_Velocity = (target - current) / dt;
            SetContent(target);
        }

        /// <summary>Ends the drag; content pulled past its ends goes back within them (no spring animation).</summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
            if (content != null)
                SetContent(WithinBounds(content.anchoredPosition));
        }

        // Along a scrolling axis the content stays between showing its top/left end and its bottom/right end.
        Vector2 WithinBounds(Vector2 p)
        {
            if (horizontal)
                p.x = Mathf.Clamp(p.x, -Mathf.Max(0f, Travel(0)), 0f);
            if (vertical)
                p.y = Mathf.Clamp(p.y, 0f, Mathf.Max(0f, Travel(1)));
            return p;
        }

        /// <summary>After a drag the content glides on with its velocity, slowing by decelerationRate.</summary>
        protected virtual void LateUpdate()
        {
            if (content == null || m_Dragging || m_Velocity == Vector2.zero)
                return;
            float dt = Time.unscaledDeltaTime;
            if (!inertia)
            {
                m_Velocity = Vector2.zero;
                return;
            }
            m_Velocity *= Mathf.Pow(decelerationRate, dt);
            if (m_Velocity.sqrMagnitude < 1f)
                m_Velocity = Vector2.zero;
            Vector2 p = content.anchoredPosition + m_Velocity * dt;
            if (!horizontal) p.x = content.anchoredPosition.x;
            if (!vertical) p.y = content.anchoredPosition.y;
            Vector2 bounded = WithinBounds(p);
            if (bounded != p)
                m_Velocity = Vector2.zero;
            SetContent(bounded);
        }
    }
}
