/*
 * Fires the inherited tutorial event on a UI click, ignored when no tutorial menu manager exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.Tutorial
{
	public class TutorialButton : TutorialEvent, IPointerClickHandler
	{
		public void OnPointerClick (PointerEventData eventData)
		{
			if (TutorialMenuManager.Instance == null) {
				return;
			}

			TriggerEvent ();
		}
	}
}
