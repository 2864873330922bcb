/*
 * Shows the current commander's avatar in an Image. While enabled it listens for changes to the
 * account's commander index, and it hides the image when no commander is set.
 */
using WelbeVel;
using UnityEngine;
using UnityEngine.UI;

public class FirstMateBanner : MonoBehaviour {

	#region Public Variables

	public Image FirstMate;

	#endregion Public Variables

	#region Public Methods

	private void OnEnable() {

		Singleton<Account>.Instance.CurrentCommandorIndex.OnChanged += OnFirstMateChanged;
		// Runs once on enable so the banner shows the current commander without waiting for the
		// next change.
		OnFirstMateChanged();
	}

	private void OnDisable() {

		Singleton<Account>.Instance.CurrentCommandorIndex.OnChanged -= OnFirstMateChanged;
	}

	private void OnFirstMateChanged() {

		if(Singleton<Account>.Instance.CurrentCommander != null) {
			FirstMate.sprite = Singleton<Account>.Instance.CurrentCommander.Avatar;
			FirstMate.enabled = true;
		} else {
			FirstMate.enabled = false;
		}
	}

	#endregion Public Methods
}
