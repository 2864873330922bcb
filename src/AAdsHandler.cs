/*
 * Abstract base for a single persistent ad-provider component that subclasses fill in with a
 * concrete network's rewarded video, interstitial and banner calls. Awake keeps the first instance
 * as the static singleton and runs the subclass Init before the object is made to survive scene
 * loads; any later copy destroys its own GameObject. Start then optionally preloads a rewarded
 * video, so Init must have prepared the provider by that point. Subclasses report ad events by
 * raising the public string delegates through SafelyCall, sometimes one real-time second later
 * through CallWithDelay.
 */
using System.Collections;
using UnityEngine;

public abstract class AAdsHandler : MonoBehaviour
{
    /// <summary>
    /// When ticked in the inspector, Start requests a rewarded video right after Init has run in
    /// Awake.
    /// </summary>
    [SerializeField]
    protected bool shouldPreloadRewardedVideo;
    public enum BannerPosition { Top, Bottom }

    /// <summary>
    /// Each event passes a message string chosen by the subclass; any of them may be null, which is
    /// why subclasses raise them through SafelyCall.
    /// </summary>
    public System.Action<string> OnRewardedVideoAdAvailable;
    public System.Action<string> OnRewardedVideoAdShow;
    public System.Action<string> OnRewardedVideoAdHide;
    public System.Action<string> OnRewardedVideoAdShowFailed;
    public System.Action<string> OnRewardedVideoAdFetchFailed;
    public System.Action<string> OnRewardedVideoAdResultComplete;
    public System.Action<string> OnRewardedVideoAdResultIncomplete;

    public System.Action<string> OnInterstitialAdAvailable;
    public System.Action<string> OnInterstitialAdShow;
    public System.Action<string> OnInterstitialAdHide;
    public System.Action<string> OnInterstitialAdShowFailed;
    public System.Action<string> OnInterstitialAdFetchFailed;

    public System.Action<string> OnBannerAdLoaded;
    public System.Action<string> OnBannerAdError;
    public System.Action<string> OnBannerAdLeaveApplication;

    [SerializeField]
    protected BannerPosition bannerPosition;

    /// <summary>
    /// Assigned only by the first instance to run Awake; stays null until then.
    /// </summary>
    protected static AAdsHandler _instance;
    public static AAdsHandler Instance
    {
        get
        {
            return _instance;
        }
    }

    #region Rewarde video methods
    public abstract void PreloadRewardedVideoAd();
    public abstract void PreloadRewardedVideoAd(string tag);
    public abstract void ShowRewardedVideoAds();
    public abstract void ShowRewardedVideoAds(string tag);

    public abstract bool IsRewardedVideoAvailable();
    public abstract bool IsRewardedVideoAvailable(string tag);
    #endregion

    #region Interstitial methods
    public abstract void PreloadInterstitialAd();
    public abstract void PreloadInterstitialAd(string tag);
    public abstract void ShowInterstitialAd();
    public abstract void ShowInterstitialAd(string tag);

    public abstract bool IsInterstitialAvailable();
    public abstract bool IsInterstitialAvailable(string tag);
    #endregion

    #region Banner methods
    public abstract void ShowBannerAd(BannerPosition position, string tag = null);

    public abstract void HideBannerAd();
    public abstract void DestroyBannerAd();
    #endregion

    protected virtual void Awake()
    {
        // A duplicate handler never runs Init, and because Destroy removes its whole GameObject,
        // any other components on that object go with it.
        if (Instance == null)
        {
            Debug.Log("test");
            _instance = this;
            this.Init();
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Pauses all Unity audio while an ad plays, on iOS only; OnAdAudioFinished undoes it on the
    /// same platform.
    /// </summary>
    protected virtual void OnAdAudioStarted()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AudioListener.pause = true;
        }
    }

    // Callback to do actions once ad audio stops.
    protected virtual void OnAdAudioFinished()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            AudioListener.pause = false;
        }
    }

    /// <summary>
    /// Waits in unscaled time, so the second still passes when Time.timeScale is 0; a null callback
    /// is skipped.
    /// </summary>
    private IEnumerator CallWithOneSecondDelay(System.Action callback)
    {
        yield return new WaitForSecondsRealtime(1);
        if (callback != null)
        {
            callback.Invoke();
        }
    }

    protected virtual void Start()
    {
        if (shouldPreloadRewardedVideo)
        {
            PreloadRewardedVideoAd();
        }
    }

    /// <summary>
    /// A delegate with no subscribers is null, so the check keeps an unsubscribed event from
    /// throwing.
    /// </summary>
    protected void SafelyCall(System.Action<string> callback, string arg)
    {
        if (callback != null)
        {
            callback(arg);
        }
    }

    /// <summary>
    /// The coroutine runs on this component, so it stops if the handler is disabled or destroyed
    /// before the second passes.
    /// </summary>
    protected void CallWithDelay(System.Action callback)
    {
        this.StartCoroutine(CallWithOneSecondDelay(callback));
    }

    /// <summary>
    /// Called once from Awake, only on the instance that becomes the singleton, before Start.
    /// </summary>
    protected abstract void Init();
}
