/*
 * Mirrors Android Play Games naming: a Result exposing its Status, a typed ResultCallback, and a
 * Stats service whose loadPlayerStats returns a PendingResult of player-stats results.
 */
using Com.Google.Android.Gms.Common.Api;
using GooglePlayGames.Native;
namespace Com.Google.Android.Gms.Common.Api
{
    public interface Result
    {
        Status getStatus();
    }

    /// <summary>
    /// R is constrained to Result, so a callback only accepts types that expose getStatus.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R arg_Result_1);
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        Com.Google.Android.Gms.Common.Api.PendingResult<Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(
            Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1,
            bool arg_bool_2
        );

    }

    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
    {
        PlayerStats getPlayerStats();

    }
}
