/*
 * Singleton component that loads per-platform link data, drives sign-in through the Play Games
 * platform and caches the signed-in user's avatar texture. Every authentication result goes
 * through InitializeAuthenticated, which either starts the avatar download or clears the cache,
 * then raises the static OnAuthenticated event. Avatar requests share three pieces of state: the
 * cached texture, a multicast listener delegate and a flag that stops GetAvatarImage from starting
 * a second download while one runs. The URL properties build store links from the running
 * platform's SocialInfo entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;

namespace WelbeVel.SocialPlatforms {
	[DisallowMultipleComponent]
	public class SocialManager : Singleton<SocialManager> {

		public SocialInfo socialInfo { get; private set; }

        public const string SavePath = "Assets/Resources/WelbeVel/";
        public const string FileName = "Social";

        public static bool Authenticated
		{
			get
			{
                return UnityEngine.Social.localUser.authenticated;
            }
		}

		public static string UserName
		{
			get { return UnityEngine.Social.localUser.userName; }
        }

		public string WebsiteURL { get { return socialInfo.WebsiteURL; } }
		public string FacebookURL { get { return socialInfo.FacebookURL; } }
		public string FacebookAppURL { get { return socialInfo.FacebookAppURL; } }
		public string TwitterURL { get { return socialInfo.TwitterURL; } }
		public string InstagramURL { get { return socialInfo.InstagramURL; } }
		/// <summary>
		/// Builds a link from the current platform's rate-me entry: on Android a GameID of g gives
		/// the store details page for id g, platforms other than Android and iOS get the GameID
		/// unchanged, and no entry gives an empty string.
		/// </summary>
		public string RateMeURL {
			get {
				SocialLinkID storeID = socialInfo.GetRateMe(Application.platform);
				if (storeID == null)
					return string.Empty;

				switch (Application.platform) {
					case RuntimePlatform.Android:
						return "https://play.google.com/store/apps/details?id=" + storeID.GameID;
					case RuntimePlatform.IPhonePlayer:
						return "itms://itunes.apple.com/us/developer/" + storeID.PublisherID + "/id" + storeID.GameID;
					default:
						return storeID.GameID;
				}
			}
		}
		/// <summary>
		/// Same pattern as RateMeURL, but on Android it links to a store search for the publisher,
		/// so only PublisherID is used there.
		/// </summary>
		public string MoreGamesURL {
			get {
				SocialLinkID storeID = socialInfo.GetMoreGames(Application.platform);
				if (storeID == null)
					return string.Empty;

				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return "market://search?q=pub:" + storeID.PublisherID;
					case RuntimePlatform.IPhonePlayer:
						return "itms://itunes.apple.com/us/developer/" + storeID.PublisherID + "/id" + storeID.GameID;
					default:
						return storeID.GameID;
				}
			}
		}
		
		/// <summary>
		/// Passing automatic as true lets a stored opt-out from an earlier failed attempt skip the
		/// login prompt.
		/// </summary>
		protected override void Ini() {
			socialInfo = LoadSocialInfo();
			SignIn(true);
		}

		public static SocialInfo LoadSocialInfo() {
			// Falls back to an empty SocialInfo when Resources/WelbeVel/Social is missing or not a
			// SocialInfo, so the result is never null.
			return Resources.Load("WelbeVel/Social") as SocialInfo ?? ScriptableObject.CreateInstance<SocialInfo>();
		}

		/// <summary>
		/// Maps a cross-platform ID to the running platform's ID through SocialInfo, or gives an
		/// empty string when no link data is loaded; GetGlobalID does the reverse.
		/// </summary>
		public virtual string GetID(string globalID) {
			if (socialInfo == null)
				return string.Empty;

			return socialInfo.GetID(globalID, Application.platform);
		}

		public virtual string GetGlobalID(string id) {
			if (socialInfo == null)
				return string.Empty;

			return socialInfo.GetGlobalID (id, Application.platform);
		}

		/// <summary>
		/// Avatar state: the last downloaded texture, the listeners told of each result, and
		/// whether a download is in progress.
		/// </summary>
		protected Texture2D AvatarImage;
		protected Action<Texture2D> OnAvatarImageLoaded;
		protected bool loadingAvatarImage;
		public static Action<bool> OnAuthenticated;

		public static void SignIn(bool automatic = false, Action<bool> callback = null) {
            PlayGamesPlatform.Activate();
            // The PromptGoogleLogin preference defaults to 1 and becomes 0 after an attempt that
            // fails with the network reachable; then automatic calls only report the current
            // state, while a manual call sets it back to 1 and prompts.
            bool logAtstart = PlayerPrefs.GetInt("PromptGoogleLogin", 1) == 1;

            if (automatic && !logAtstart)
            {
                if (callback != null)
                    callback(UnityEngine.Social.localUser.authenticated);
                return;
            }

            if (!automatic && !logAtstart)
                PlayerPrefs.SetInt("PromptGoogleLogin", 1);

            // The result reaches InitializeAuthenticated before the caller's callback, so the
            // avatar download starts and OnAuthenticated fires first.
            UnityEngine.Social.localUser.Authenticate((Succeeded) =>
            {
                Singleton<SocialManager>.Instance.InitializeAuthenticated(Succeeded);
                if (callback != null)
                    callback(Succeeded);
                Debug.Log("Authenticated succesful: " + Succeeded);
                // A failure with no network leaves auto-login on, so the next start tries again.
                if (!Succeeded && Application.internetReachability != NetworkReachability.NotReachable)
                    PlayerPrefs.SetInt("PromptGoogleLogin", 0);   // Disable auto login
            });
        }

		/// <summary>
		/// Signs out, then clears the avatar and notifies listeners as a failed authentication
		/// would.
		/// </summary>
		public static void SignOut(Action<bool> callback = null) {
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            Singleton<SocialManager>.Instance.InitializeAuthenticated(false);
            if (callback != null)
                callback(UnityEngine.Social.localUser.authenticated);
        }

		/// <summary>
		/// On failure the cached texture is dropped and listeners get null so they can show a
		/// fallback.
		/// </summary>
		public void InitializeAuthenticated(bool succeeded) {
			if (succeeded) {
                Singleton<SocialManager>.Instance.StartCoroutine("DownloadAvatarImage");
			} else {
				AvatarImage = null;
				if (OnAvatarImageLoaded != null) {
					OnAvatarImageLoaded(null);
				}
			}
			if (OnAuthenticated != null)
				OnAuthenticated(succeeded);
		}

		public static void GetAvatarImage(Action<Texture2D> loaded, bool refresh = false) {
			// The listener is added once per caller and kept until RemoveAvatarImageListener, so it
			// also gets later downloads and sign-out nulls.
			Singleton<SocialManager>.Instance.OnAvatarImageLoaded -= loaded;
			Singleton<SocialManager>.Instance.OnAvatarImageLoaded += loaded;
			// The cache is handed over at once unless refresh is asked; if a download is running,
			// the listener added above receives its result.
			if (Singleton<SocialManager>.Instance.AvatarImage != null && !refresh) {
				loaded(Singleton<SocialManager>.Instance.AvatarImage);
			} else if (Singleton<SocialManager>.Instance.loadingAvatarImage) {
				return;
			} else {
				Singleton<SocialManager>.Instance.loadingAvatarImage = true;
				// Downloads only when signed in with a non-empty image URL; otherwise the caller
				// gets null on refresh or the current cache, and the flag is cleared.
				if (!String.IsNullOrEmpty (PlayGamesPlatform.Instance.GetUserImageUrl()) && UnityEngine.Social.localUser.authenticated) {
					Singleton<SocialManager>.Instance.StartCoroutine ("DownloadAvatarImage");
				} else {
					if (loaded != null) {
						if (refresh)
							loaded (null);
						else
							loaded (Singleton<SocialManager>.Instance.AvatarImage);
					}
					Singleton<SocialManager>.Instance.loadingAvatarImage = false;
				}
			}
		}

		public static void RemoveAvatarImageListener(Action<Texture2D> loaded) {
			Singleton<SocialManager>.Instance.OnAvatarImageLoaded -= loaded;
		}

		/// <summary>
		/// On success caches the texture and passes it on; on error passes null but keeps the
		/// previous cache; either way clears the in-progress flag.
		/// </summary>
		IEnumerator DownloadAvatarImage() {
			WWW www = new WWW(PlayGamesPlatform.Instance.GetUserImageUrl());
			yield return www;
			if (www.error == null) {
                AvatarImage = www.texture;
                if (OnAvatarImageLoaded != null)
					OnAvatarImageLoaded (AvatarImage);
                
			} else if (OnAvatarImageLoaded != null) {
				OnAvatarImageLoaded (null);
			}
			Singleton<SocialManager>.Instance.loadingAvatarImage = false;
		}
	}
}
