using System;
using GooglePlayGames.BasicApi;
#if UNITY_ANDROID
using GooglePlayGames;
using GoogleMobileAds.Api;
#endif

#if UNITY_ANDROID
namespace GooglePlayGames
{
    /// internal interface to decouple the GPG API from the implementation.
    /// In this case, the native vs. in-process implementations.
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);
        TokenClient CreateTokenClient(bool reset);
        void GetPlayerStats(System.IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        void SetGravityForPopups(System.IntPtr apiClient, Gravity gravity);
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
        TOP = 48,
        BOTTOM = 80,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Reports progress after a refresh operation.
    /// </summary>
    /// <param name="id">Achievement identifier.</param>
    /// <param name="progress">The new progress percentage.</param>
    /// <param name="callback">Callback to call after the achievement has been synced from cache to remote.</param>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
#endif
