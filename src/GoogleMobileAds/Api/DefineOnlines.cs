using UnityEngine;
using BehaviorDesigner.Runtime.Tactical;
using System.Collections.Generic;
#if UNITY_ANDROID
using GoogleMobileAds.Api;
#endif

#if UNITY_ANDROID
namespace GoogleMobileAds.Api
{
    #region Enumeration

    /// <summary>
    /// Gender.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
    #endregion

    public enum NativeAdType
    {
        CustomTemplate
    }
}

namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
    }

    public interface IAdLoaderClient
    {
        event System.EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event System.EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
        void LoadAd(AdRequest request);
    }
}
#endif
