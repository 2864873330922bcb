/*
 * Forwards drag events from an item key to an enclosing ScrollRect, so dragging the key can also
 * scroll the list that holds it. With no holder assigned, the events are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace WelbeVel.UI
{
    public class UIKeySlider : UIKeyItem, IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [Space]
        [Header("Slider Functionality")]
        public ScrollRect holder;

        protected override void Awake()
        {
            base.Awake();
        }


        public virtual void OnDrag(PointerEventData eventData)
        {
            if (holder != null)
            {
                holder.OnDrag(eventData);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (holder != null)
            {
                holder.OnEndDrag(eventData);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (holder != null)
            {
                holder.OnBeginDrag(eventData);
            }
        }

    }
}
