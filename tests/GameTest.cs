using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a clean engine (no objects, empty PlayerPrefs in a temp folder) with empty
/// service stores, and leaves the same behind.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Environment.ProcessId.ToString(), GetType().Name);
        Directory.CreateDirectory(DataPath);
        Reset();
    }

    public virtual void Dispose()
    {
        Reset();
    }

    /// <summary>
    /// A clean engine, no enemy carried over from another test's battle, and services whose stores
    /// (what was sold, saved or served) outlive an engine reset as a server's do, emptied.
    /// </summary>
    void Reset()
    {
        EngineHost.Reset(DataPath);
        PlayerData.CurrentEnemy = null;
        UnityEngine.Purchasing.StandInStore.ClearServer();
        GooglePlayGames.PlayGamesPlatform.ClearServerForTest();
        GameSparks.Core.GameSparksStandIn.ClearServer();
        Firebase.RemoteConfig.FirebaseRemoteConfig.ClearServerForTest();
    }
}
