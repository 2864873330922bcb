/*
 * Declares Audience Network banner sizes and the callback delegate types for banner, interstitial
 * and native ads. Each ad kind has a public no-argument callback and an error callback that takes
 * a message string. Each also has internal variants that add a leading int uniqueId.
 */
namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250,
    }

    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);

    internal interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
    }

    /// <summary>
    /// These have the same shape as the public banner delegates plus a leading int uniqueId, and
    /// the interstitial and native delegates below repeat that pairing.
    /// </summary>
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);

    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);
    public delegate void FBNativeAdHandlerValidationCallback(bool success);

    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);

}
