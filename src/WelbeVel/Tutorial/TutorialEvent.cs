/*
 * Base for tutorial triggers that map a chosen action to calls on the tutorial menu manager, fired
 * by subclasses or by pressing the hotkey, which is checked each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace WelbeVel.Tutorial
{
	public class TutorialEvent : MonoBehaviour
	{
		[TutorialName]
		public string TutorialID;
		public EventType eventType;
		public KeyCode hotkey;
		public bool closeParentMenu = true;
		public bool saveMenuToHistory = true;

		protected virtual void TriggerEvent ()
		{

			switch (eventType) {
			case EventType.OpenTutorial:
				// Opening passes the close-parent and history flags; only the open and close
				// actions use TutorialID.
				TutorialMenuManager.Instance.OpenMenu (TutorialID, closeParentMenu, saveMenuToHistory);
				break;
			case EventType.ContinueTutorial:
				TutorialMenuManager.Instance.ContinueTutorial ();
				break;
			case EventType.CloseTutorial:
				TutorialMenuManager.Instance.CloseMenu (TutorialID);
				break;
			case EventType.CloseCurrentTutorial:
				TutorialMenuManager.Instance.CloseCurrentMenu ();
				break;
			}
		}

		public void Update ()
		{
			if (Input.GetKeyDown (hotkey)) {
				TriggerEvent ();
			}
		}

		public enum EventType
		{
			OpenTutorial,
			ContinueTutorial,
			CloseTutorial,
			CloseCurrentTutorial
		}
	}
}
