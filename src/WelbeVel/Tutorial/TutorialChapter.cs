/*
 * Steps through a list of chapters, each showing its helpers, setting time scale, invoking its
 * event and toggling named UI. Enabling restarts at the first chapter and subscribes NextPage to
 * the manager's next-chapter event; passing the last chapter calls OnComplete. Skippable chapters
 * register an Escape handler that jumps over consecutive skippable chapters.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace WelbeVel.Tutorial
{
	[Serializable]
	public class Chapter
	{
		public string ID;

		public float Delay;
		public GameObject UIHelper;
		public GameObject WorldHelper;
		public bool Skippable;

		public UnityEvent OnActivate;

		public string[] TurnOffByName;
		public string[] TurnOnByName;

		public float TimeScale = 1;
	}

	public class TutorialChapter : MonoBehaviour
	{
		public Chapter[] chapters;
		public Action OnComplete;

		public bool TutorialIsActive { get; private set; }

		/// <summary>
		/// -1 means no chapter is shown yet, so the first NextPage has nothing to hide.
		/// </summary>
		private int curIndex = -1;
		private bool registered;
		/// <summary>
		/// Last applied time scale; -1 makes the first chapter apply its own.
		/// </summary>
		private float curTimeScale = -1;

		public bool CanPressEscapeToPause = true;

		void OnEnable ()
		{
			curIndex = -1;
			NextPage ();
			TutorialManager.OnNextChapter += NextPage;
			TutorialIsActive = true;
			if (!CanPressEscapeToPause) {
				RegisterEscape ();
			}
		}

		void OnDisable ()
		{
			TutorialManager.OnNextChapter -= NextPage;
			TutorialIsActive = false;
			UnRegisterEscape ();
		}

		public void NextPage ()
		{
			if (curIndex >= 0) {
				SetPage (false);
			}

			curIndex++;

			if (curIndex < chapters.Length) {
				if (chapters [curIndex].Delay == 0) {
					SetPage (true);
				} else {
					// Delayed chapters appear through the parameterless SetPage overload, since
					// Invoke cannot pass arguments.
					Invoke ("SetPage", chapters [curIndex].Delay);
				}
			} else {
				if (OnComplete != null) {
					OnComplete ();
				} else {
					TutorialIsActive = false;
					Debug.LogError ("No next page to show and callback is null!");
				}
			}
		}

		void OnEscape ()
		{
			// Escape on a non-skippable chapter is ignored; when Escape may pause, the handler is
			// also released.
			if (curIndex < chapters.Length && !chapters [curIndex].Skippable) {
				if (CanPressEscapeToPause) {
					Debug.LogError ("Current chapter cannot be skipped");
					UnRegisterEscape ();
				}

				return;
			}

			SetPage (false);
			Chapter chapter = chapters [curIndex];
			// Skips every consecutive skippable chapter, applying only its UI toggles; e.g.
			// skippable, skippable, fixed starting at index 0 ends on index 2.
			while (curIndex < chapters.Length && chapter.Skippable) {
				curIndex++;
				if (curIndex != chapters.Length) {
					chapter = chapters [curIndex];
					ToggleUI (chapter);
				}
			}

			if (curIndex == chapters.Length) {
				if (OnComplete != null) {
					OnComplete ();
				} else {
					TutorialIsActive = false;
					Debug.LogError ("No next page to show and callback is null!");
				}
			} else {
				SetPage (true);
			}
		}

		void SetPage ()
		{
			SetPage (true);
		}

		void SetPage (bool state)
		{
			// An index past the end means the sequence finished, so there is nothing to show or
			// hide.
			if (curIndex >= chapters.Length) {
				return;
			}

			Chapter curChapter = chapters [curIndex];

			GameObject curUIHelper = curChapter.UIHelper;
			GameObject curWorldHelper = curChapter.WorldHelper;

			if (curUIHelper != null) {
				curUIHelper.SetActive (state);
			}

			if (curWorldHelper != null) {
				curWorldHelper.SetActive (state);
			}

			// Escape registration follows a skippable chapter's visibility; when Escape can't
			// pause, the handler stays registered from OnEnable.
			if (curChapter.Skippable) {
				if (state) {
					RegisterEscape ();
				} else if (CanPressEscapeToPause) {
					UnRegisterEscape ();
				}
			}

			if (!state) {
				return;
			}

			if (curTimeScale != curChapter.TimeScale) {
				curTimeScale = curChapter.TimeScale;
				EventManager.ChangeTimeScale (curTimeScale, true);
			}

			if (curChapter.OnActivate != null) {
				curChapter.OnActivate.Invoke ();
			}

			ToggleUI (curChapter);
		}

		void ToggleUI (Chapter curChapter)
		{
			int turnOffCount = curChapter.TurnOffByName.Length;
			if (turnOffCount > 0) {
				for (int i = 0; i < turnOffCount; i++) {
					GUIInputController.Instance.TurnOffByName (curChapter.TurnOffByName [i]);
				}
			}

			int turnOnCount = curChapter.TurnOnByName.Length;
			if (turnOnCount > 0) {
				for (int i = 0; i < turnOnCount; i++) {
					GUIInputController.Instance.TurnOnByName (curChapter.TurnOnByName [i]);
				}
			}
		}

		void RegisterEscape ()
		{
			// The registered flag keeps register and unregister calls balanced, so repeated calls
			// are no-ops.
			if (registered) {
				return;
			}

			Singleton<EscapeHandler>.Instance.Register (EscapeHandler.State.Tutorial, OnEscape);
			registered = true;
		}

		void UnRegisterEscape ()
		{
			if (!registered) {
				return;
			}

			Singleton<EscapeHandler>.Instance.UnRegister (EscapeHandler.State.Tutorial);
			registered = false;
		}
	}
}
