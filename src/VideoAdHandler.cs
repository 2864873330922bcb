using System;
using UnityEngine;
using WelbeVel;

/// <summary>
/// Shows a rewarded video through the ad layer (AAdsHandler.Instance) and calls the reward back
/// only when the ad layer reports the video as watched to the end. A video that is skipped,
/// fails or is not available grants nothing.
/// </summary>
public class VideoAdHandler : Singleton<VideoAdHandler>
{
    private AAdsHandler _adsHandler;
    private Action _pendingReward;

    public void ShowRewardVideo(Action onRewarded)
    {
        AAdsHandler ads = AAdsHandler.Instance;
        if (ads == null)
        {
            Debug.LogWarning("VideoAdHandler: no ad handler in the scene, no video shown");
            return;
        }

        Listen(ads);

        if (!ads.IsRewardedVideoAvailable())
        {
            Debug.Log("VideoAdHandler: no rewarded video loaded yet");
            ads.PreloadRewardedVideoAd();
            return;
        }

        // Only the latest request is rewarded; a video still open for an earlier one is replaced.
        _pendingReward = onRewarded;
        ads.ShowRewardedVideoAds();
    }

    private void Listen(AAdsHandler ads)
    {
        if (_adsHandler == ads)
        {
            return;
        }

        StopListening();
        _adsHandler = ads;
        _adsHandler.OnRewardedVideoAdResultComplete += OnVideoComplete;
        _adsHandler.OnRewardedVideoAdResultIncomplete += OnVideoNotComplete;
        _adsHandler.OnRewardedVideoAdShowFailed += OnVideoNotComplete;
    }

    private void StopListening()
    {
        if (_adsHandler == null)
        {
            return;
        }

        _adsHandler.OnRewardedVideoAdResultComplete -= OnVideoComplete;
        _adsHandler.OnRewardedVideoAdResultIncomplete -= OnVideoNotComplete;
        _adsHandler.OnRewardedVideoAdShowFailed -= OnVideoNotComplete;
        _adsHandler = null;
    }

    private void OnVideoComplete(string tag)
    {
        Action reward = _pendingReward;
        _pendingReward = null;
        if (reward != null)
        {
            reward();
        }
    }

    private void OnVideoNotComplete(string tag)
    {
        _pendingReward = null;
    }

    public override void OnDestroy()
    {
        StopListening();
        _pendingReward = null;
        base.OnDestroy();
    }
}
