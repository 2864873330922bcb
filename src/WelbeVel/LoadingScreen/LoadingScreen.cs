using System.Collections;
using UnityEngine;

namespace WelbeVel.LoadingScreen
{
    /// <summary>
    /// The overlay shown while scenes load (its children carry LoadingScreenTips and
    /// LoadingScreenImage). After a load that may show an ad, LoadFake keeps the overlay up a
    /// moment longer and then shows the interstitial, at most once per AdCooldown seconds; the
    /// overlay goes when the ad is closed.
    /// </summary>
    public class LoadingScreen : Singleton<LoadingScreen>
    {
        /// <summary>
        /// The overlay; the first child when not set.
        /// </summary>
        public GameObject Screen;

        /// <summary>
        /// Seconds (real time) the overlay stays up in LoadFake before the ad.
        /// </summary>
        public float FakeLoadTime = 1f;

        /// <summary>
        /// Seconds (real time) between two interstitials.
        /// </summary>
        public float AdCooldown = 180f;

        private float adCooldownStart;
        private bool adCooldownSet;
        private Coroutine fakeLoad;

        protected override void Ini()
        {
            if (Screen == null && transform.childCount > 0)
            {
                Screen = transform.GetChild(0).gameObject;
            }
            SetScreenActive(false);
        }

        public void ShowLoadingScreen()
        {
            StopFakeLoad();
            SetScreenActive(true);
        }

        public void HideLoadingScreen()
        {
            StopFakeLoad();
            SetScreenActive(false);
        }

        /// <summary>
        /// Keeps the overlay for FakeLoadTime, then shows the interstitial if the cooldown has
        /// passed and hides the overlay when it closes; otherwise just hides it.
        /// </summary>
        public void LoadFake()
        {
            StopFakeLoad();
            SetScreenActive(true);
            fakeLoad = StartCoroutine(FakeLoad());
        }

        /// <summary>
        /// Restarts the interstitial cooldown.
        /// </summary>
        public void SetAdCooldown()
        {
            adCooldownStart = Time.realtimeSinceStartup;
            adCooldownSet = true;
        }

        private bool AdCooldownPassed
        {
            get { return !adCooldownSet || Time.realtimeSinceStartup - adCooldownStart >= AdCooldown; }
        }

        private IEnumerator FakeLoad()
        {
            yield return new WaitForSecondsRealtime(FakeLoadTime);
            fakeLoad = null;

            if (AdCooldownPassed && vg_interstitial.instance != null)
            {
                SetAdCooldown();
                vg_interstitial.instance.OnClose += OnAdClosed;
                vg_interstitial.instance.ShowInterstitial();
            }
            else
            {
                SetScreenActive(false);
            }
        }

        private void OnAdClosed()
        {
            if (vg_interstitial.instance != null)
            {
                vg_interstitial.instance.OnClose -= OnAdClosed;
            }
            SetScreenActive(false);
        }

        private void StopFakeLoad()
        {
            if (fakeLoad != null)
            {
                StopCoroutine(fakeLoad);
                fakeLoad = null;
            }
        }

        private void SetScreenActive(bool active)
        {
            if (Screen != null)
            {
                Screen.SetActive(active);
            }
        }
    }
}
