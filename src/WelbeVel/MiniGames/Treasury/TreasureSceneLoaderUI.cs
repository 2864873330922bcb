/*
 * Loads the TreasureRoom scene additively behind a loading window and unloads it on request,
 * raising UnityEvents around each step. A load request while the scene is already loaded only
 * raises LoadingFinish. Awake stores the most recently awakened instance in a static field for
 * global access.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace WelbeVel.MiniGames.Treasury
{
	public class TreasureSceneLoaderUI : MonoBehaviour
	{
		public static TreasureSceneLoaderUI Instance;

		public GameObject Window;

		[Header ("Events")]
		public UnityEvent StartLoading;
		public UnityEvent LoadingFinish;
		public UnityEvent UnLoadTreasureScene;

		protected AsyncOperation _sceneAsync;

		void Awake ()
		{
			Instance = this;
		}

		public void LoadScene ()
		{
			if (SceneManager.GetSceneByName ("TreasureRoom").isLoaded)
			{
				if (LoadingFinish != null)
				{
					LoadingFinish.Invoke ();
				}
			} else
			{
				Window.SetActive (true);
				_sceneAsync = SceneManager.LoadSceneAsync ("TreasureRoom", LoadSceneMode.Additive);
				StartCoroutine (SceneSceneLoading ());
			}
		}

		public void UnloadLoadScene ()
		{
			SceneManager.UnloadSceneAsync ("TreasureRoom");

			if (UnLoadTreasureScene != null)
			{
				UnLoadTreasureScene.Invoke ();
			}
		}

		protected IEnumerator SceneSceneLoading ()
		{
			if (StartLoading != null)
			{
				StartLoading.Invoke ();
			}

			// Polls once per frame until the async load completes, then raises LoadingFinish and
			// hides the window.
			while (!_sceneAsync.isDone)
			{
				yield return null;
			}

			if (LoadingFinish != null)
			{
				LoadingFinish.Invoke ();
			}

			Window.SetActive (false);
		}
	}
}
