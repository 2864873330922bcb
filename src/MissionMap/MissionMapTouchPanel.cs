/*
 * Turns pointer events on the map panel into MissionMapEvents calls for touch, release, one-finger
 * drag and two-finger pinch.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace MissionMap
{
	public class MissionMapTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		/// <summary>
		/// Once a pinch starts, drags are not forwarded until a pointer-up arrives while exactly
		/// one touch remains.
		/// </summary>
		private bool pinching;

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (Input.touchCount == 2)
			{
				pinching = true;
				MissionMapEvents.MapPinch(Input.GetTouch(0), Input.GetTouch(1));
			}
			else if (Input.touchCount < 2 && !pinching)
			{
				MissionMapEvents.MapDrag(eventData.position, eventData.delta);
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			MissionMapEvents.MapTouch(eventData.position);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (Input.touchCount == 1)
			{
				pinching = false;
			}

			MissionMapEvents.MapRelease(eventData.position);
		}
	}
}
