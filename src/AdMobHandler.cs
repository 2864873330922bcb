/*
 * Implements the ad handler with the Google Mobile Ads plugin. Init picks the Android or iOS unit
 * ids from the inspector, sets up the plugin's rewarded video object, creates an interstitial and
 * a banner, and maps each SDK event to a base-class event with a fixed "admob-" message. The
 * banner starts loading during Init, while rewarded and interstitial ads load only when a Preload
 * method is called. Rewarded completion is tracked across two SDK events: OnAdRewarded sets a flag
 * that the close handler reads and then clears.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobHandler : AAdsHandler
{
	// These may be put into a configuration file.
	private string _adMobAppId;
	/// <summary>
	/// Chosen for the running platform by the Init helpers and left empty until Init runs.
	/// </summary>
	private string _adMobRewardedAdId;
	private string _adMobInterstitialAdId;
	private string _adMobBannerAdId;

	/// <summary>
	/// Per-platform values set in the inspector; only the set matching Application.platform is
	/// copied into the fields above.
	/// </summary>
	[SerializeField] [Header("Android")]
	private string _adMobAppIdAndroid = "YOUR_ADMOB_ANDROID_APP_ID";
	[SerializeField]
	private string _adMobRewardedAdIdAndroid = "YOUR_ADMOB_ANDROID_REWARDED_AD_UNIT_ID";
	[SerializeField]
	private string _adMobInterstitialAdIdAndroid = "YOUR_ADMOB_ANDROID_INTERSTITIAL_AD_UNIT_ID";
	[SerializeField]
	private string _adMobBannerAdIdAndroid = "YOUR_ADMOB_ANDROID_BANNER_AD_UNIT_ID";
	[SerializeField] [Header("iOS")]
	private string _adMobAppIdIos = "YOUR_ADMOB_IOS_APP_ID";
	[SerializeField]
	private string _adMobRewardedAdIdIos = "YOUR_ADMOB_IOS_REWARDED_AD_UNIT_ID";
	[SerializeField]
	private string _adMobInterstitialAdIdIos = "YOUR_ADMOB_IOS_INTERSTITIAL_AD_UNIT_ID";
	[SerializeField]
	private string _adMobBannerAdIdIos = "YOUR_ADMOB_IOS_BANNER_AD_UNIT_ID";

	private RewardBasedVideoAd _rewardBasedVideoAd;
	private InterstitialAd _interstitialAd;
	private BannerView _bannerAd;

	/// <summary>
	/// True only between a reward event and the following close, so each show starts with it false.
	/// </summary>
	private bool _wasRewardedVideoSuccessfullyWatched;

	#region Rewarde video methods
	public override void PreloadRewardedVideoAd()
	{
		AdRequest.Builder requestBuilder = new AdRequest.Builder();
		AdRequest request = requestBuilder.Build();
		// The rewarded object is not bound to a unit, so the id chosen in InitRewardedVideoAd is
		// passed on every load.
		_rewardBasedVideoAd.LoadAd(request, _adMobRewardedAdId);
	}

	public override void PreloadRewardedVideoAd(string tag)
	{
		AdRequest.Builder requestBuilder = new AdRequest.Builder();
		// The tag becomes a targeting keyword on the request; it doesn't change which unit is
		// loaded.
		requestBuilder.AddKeyword(tag);
		AdRequest request = requestBuilder.Build();
		_rewardBasedVideoAd.LoadAd(request, _adMobRewardedAdId);
	}

	/// <summary>
	/// The outcome arrives later through the close handler, as OnRewardedVideoAdResultComplete or
	/// OnRewardedVideoAdResultIncomplete.
	/// </summary>
	public override void ShowRewardedVideoAds()
	{
		_rewardBasedVideoAd.Show();
	}

	public override void ShowRewardedVideoAds(string tag)
	{
		// Tag isn't supported by AdMob as of now.
		this.ShowRewardedVideoAds();
	}

	public override bool IsRewardedVideoAvailable()
	{
		return _rewardBasedVideoAd.IsLoaded();
	}

	public override bool IsRewardedVideoAvailable(string tag)
	{
		// Tag isn't supported by AdMob as of now.
		return this.IsRewardedVideoAvailable();
	}
    #endregion

    #region Interstitial methods
    public override void PreloadInterstitialAd()
    {
        AdRequest.Builder requestBuilder = new AdRequest.Builder();
        AdRequest request = requestBuilder.Build();
        // The interstitial already holds its unit id from construction, so LoadAd takes only the
        // request.
        _interstitialAd.LoadAd(request);
    }

    public override void PreloadInterstitialAd(string tag)
    {
        AdRequest.Builder requestBuilder = new AdRequest.Builder();
        requestBuilder.AddKeyword(tag);
        AdRequest request = requestBuilder.Build();
        _interstitialAd.LoadAd(request);
    }

    public override void ShowInterstitialAd()
    {
		_interstitialAd.Show();
	}

	public override void ShowInterstitialAd(string tag)
	{
		// Tag isn't supported by AdMob as of now.
	}

	public override bool IsInterstitialAvailable()
	{
		return _interstitialAd.IsLoaded();
	}

	public override bool IsInterstitialAvailable(string tag)
	{
		// Tag isn't supported by AdMob as of now.
		return this.IsInterstitialAvailable();
	}
    #endregion

    #region Banner methods
    public override void ShowBannerAd(BannerPosition position, string tag = null)
    {
		// Moves the banner to the requested edge before showing it; tag has no effect here.
		_bannerAd.SetPosition(this.ConvertBannerPositionToAdPosition(position));
		_bannerAd.Show();
    }

	public override void HideBannerAd()
	{
		_bannerAd.Hide();
	}

	public override void DestroyBannerAd()
	{
		_bannerAd.Destroy();
	}
    #endregion

    protected override void Init()
    {
		// Each helper picks its own platform id; InitBannerAd also sends the first banner request,
		// so a banner load begins during Awake.
		InitRewardedVideoAd();
		InitInterstitialAd();
		InitBannerAd();
	}

	private void InitRewardedVideoAd()
	{
		// Any platform other than Android, including the editor, uses the iOS ids.
		_adMobRewardedAdId = Application.platform == RuntimePlatform.Android
			? _adMobRewardedAdIdAndroid
			: _adMobRewardedAdIdIos;
		_rewardBasedVideoAd = RewardBasedVideoAd.Instance;

		// This handler only sets the flag; the close handler below decides which result event to
		// raise. Example: reward then close raises complete and resets the flag, while close
		// without a reward raises incomplete.
		_rewardBasedVideoAd.OnAdRewarded += (sender, args) => this.OnRewardedVideoSuccessfullyWatched();
		// Three separate OnAdClosed handlers are attached; a multicast delegate runs them in
		// subscription order: audio resume, result event, then the delayed hide.
		_rewardBasedVideoAd.OnAdClosed += (sender, args) => this.OnAdAudioFinished();
		_rewardBasedVideoAd.OnAdFailedToLoad += (sender, args) =>
			this.SafelyCall(OnRewardedVideoAdFetchFailed, string.Format("admob-rw-fetch-failed:{0}", args.Message));

		_rewardBasedVideoAd.OnAdClosed += (sender, args) =>
		{
			if (_wasRewardedVideoSuccessfullyWatched)
			{
				this.SafelyCall(OnRewardedVideoAdResultComplete, "admob-rw-complete");
				_wasRewardedVideoSuccessfullyWatched = false;
			}
			else
			{
				this.SafelyCall(OnRewardedVideoAdResultIncomplete, "admob-rw-incomplete");
			}
		};
		// The hide event reaches the game one real-time second after the ad closes, watched or not.
		_rewardBasedVideoAd.OnAdClosed += (sender, args) => this.CallWithDelay(() => this.SafelyCall(OnRewardedVideoAdHide, "admob-rw-hide"));

		_rewardBasedVideoAd.OnAdLoaded += (sender, args) => this.SafelyCall(OnRewardedVideoAdAvailable, "admob-rw-available");

		_rewardBasedVideoAd.OnAdStarted += (sender, args) => this.SafelyCall(OnRewardedVideoAdShow, "admob-rw-show");
		// Starting the video raises the show event first, then pauses audio on iOS.
		_rewardBasedVideoAd.OnAdStarted += (sender, args) => this.OnAdAudioStarted();
	}

	private void InitInterstitialAd()
	{
		_adMobInterstitialAdId = Application.platform == RuntimePlatform.Android
			? _adMobInterstitialAdIdAndroid
			: _adMobInterstitialAdIdIos;

		// Unlike the rewarded object, each InterstitialAd is bound to one unit id when
		// constructed.
		_interstitialAd = new InterstitialAd(_adMobInterstitialAdId);
		_interstitialAd.OnAdOpening += (sender, args) => this.SafelyCall(OnInterstitialAdShow, "admob-inter-show");
		_interstitialAd.OnAdOpening += (sender, args) => this.OnAdAudioStarted();

		_interstitialAd.OnAdLoaded += (sender, args) => this.SafelyCall(OnInterstitialAdAvailable, "admob-inter-available");

		_interstitialAd.OnAdFailedToLoad += (sender, args) =>
			this.SafelyCall(OnInterstitialAdFetchFailed, string.Format("admob-inter-fetch-failed:{0}", args.Message));

		// The hide event reaches the game one real-time second later, while the next handler
		// resumes audio at once.
		_interstitialAd.OnAdClosed += (sender, args) => this.CallWithDelay(() => this.SafelyCall(OnInterstitialAdHide, "admob-inter-hide"));
		_interstitialAd.OnAdClosed += (sender, args) => this.OnAdAudioFinished();
	}

	private void InitBannerAd()
	{
		_adMobBannerAdId = Application.platform == RuntimePlatform.Android
			? _adMobBannerAdIdAndroid
			: _adMobBannerAdIdIos;
		// Initial placement comes from the serialized bannerPosition; ShowBannerAd can move it
		// later.
		AdPosition position = this.ConvertBannerPositionToAdPosition(bannerPosition);

		_bannerAd = new BannerView(_adMobBannerAdId, AdSize.Banner, position);

		_bannerAd.OnAdLoaded += (sender, args) => this.SafelyCall(OnBannerAdLoaded, "admob-banner-loaded");
		// Unlike the other failure events, the banner error message carries no detail from the
		// SDK.
		_bannerAd.OnAdFailedToLoad += (sender, args) => this.SafelyCall(OnBannerAdError, "admob-banner-fetch-failed");
		_bannerAd.OnAdLeavingApplication += (sender, args) => this.SafelyCall(OnBannerAdLeaveApplication, "admob-banner-leave");
		this.RequestBannerAd();
	}

	private void RequestBannerAd()
	{
		AdRequest.Builder requestBuilder = new AdRequest.Builder();
		AdRequest request = requestBuilder.Build();

		_bannerAd.LoadAd(request);
	}

	private AdPosition ConvertBannerPositionToAdPosition(BannerPosition position)
	{
		// Any value other than Bottom maps to Top.
		return position == BannerPosition.Bottom ? AdPosition.Bottom : AdPosition.Top;
	}

	private void OnRewardedVideoSuccessfullyWatched()
	{
		_wasRewardedVideoSuccessfullyWatched = true;
	}
}
