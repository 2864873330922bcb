// Stand-in for GoogleMobileAds.Api (Google Mobile Ads / AdMob SDK): ads load on the next frame but are shown and completed only when a test says so.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Test-facing switches of the ads stand-in; cleared by EngineHost.OnReset.
    /// </summary>
    public static class AdStandIn
    {
        /// <summary>
        /// When set, the next rewarded video that is shown is watched to the end (OnAdRewarded
        /// before OnAdClosed); otherwise a shown video is closed early. Used up by that video.
        /// </summary>
        public static bool CompleteNextVideo;

        static AdStandIn()
        {
            EngineHost.OnReset += () =>
            {
                CompleteNextVideo = false;
                RewardBasedVideoAd.ResetInstance();
            };
        }

        internal static void Touch()
        {
        }

        internal static void NextFrame(Action action)
        {
            EngineHooks.NextFrame(action);
        }
    }

    public class AdRequest
    {
        private AdRequest(List<string> keywords)
        {
            Keywords = keywords;
        }

        public List<string> Keywords { get; private set; }

        public class Builder
        {
            private readonly List<string> keywords = new List<string>();

            public Builder AddKeyword(string keyword)
            {
                keywords.Add(keyword);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(keywords));
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    /// <summary>
    /// The SDK's single rewarded-video object. LoadAd fills it on the next frame; Show plays the
    /// loaded video (see AdStandIn.CompleteNextVideo).
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        static RewardBasedVideoAd()
        {
            AdStandIn.Touch();
        }

        private bool loading;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                    instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        internal static void ResetInstance()
        {
            instance = null;
        }

        public string AdUnitId { get; private set; }

        /// <summary>
        /// Loading always succeeds here, so OnAdFailedToLoad is never raised. The real SDK raises
        /// it when no ad can be filled.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdUnitId = adUnitId;
            if (loading || loaded)
                return;
            loading = true;
            AdStandIn.NextFrame(() =>
            {
                loading = false;
                loaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Opening, started, any reward and closed are all raised inside this call. In the real SDK
        /// they follow later, as the video plays and the user closes it.
        /// </summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            if (OnAdOpening != null)
                OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null)
                OnAdStarted(this, EventArgs.Empty);
            if (AdStandIn.CompleteNextVideo)
            {
                AdStandIn.CompleteNextVideo = false;
                if (OnAdRewarded != null)
                    OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            }
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A full-screen ad for one ad unit. LoadAd fills it on the next frame; Show opens it and the
    /// player closes it at once.
    /// </summary>
    public class InterstitialAd
    {
        private bool loaded;
        private bool loading;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            AdUnitId = adUnitId;
        }

        public string AdUnitId { get; private set; }

        public void LoadAd(AdRequest request)
        {
            if (loading || loaded)
                return;
            loading = true;
            AdStandIn.NextFrame(() =>
            {
                loading = false;
                loaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Opening and closed are raised together inside this call. The real SDK raises closed only
        /// when the user dismisses the ad.
        /// </summary>
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            if (OnAdOpening != null)
                OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A banner for one ad unit. It loads on the next frame after LoadAd and keeps its position
    /// and whether it is shown.
    /// </summary>
    public class BannerView
    {
        private bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            AdUnitId = adUnitId;
            Size = adSize;
            Position = position;
            IsShown = true;
        }

        public string AdUnitId { get; private set; }

        public AdSize Size { get; private set; }

        public AdPosition Position { get; private set; }

        public bool IsShown { get; private set; }

        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request)
        {
            if (destroyed)
                return;
            AdStandIn.NextFrame(() =>
            {
                if (destroyed)
                    return;
                IsLoaded = true;
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void SetPosition(AdPosition adPosition)
        {
            Position = adPosition;
        }

        public void Show()
        {
            IsShown = !destroyed;
        }

        public void Hide()
        {
            IsShown = false;
        }

        public void Destroy()
        {
            destroyed = true;
            IsShown = false;
            IsLoaded = false;
        }
    }
}
