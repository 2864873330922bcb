using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a clean engine (no objects, empty PlayerPrefs in a temp folder) and leaves one behind.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Environment.ProcessId.ToString(), GetType().Name);
        Directory.CreateDirectory(DataPath);
        EngineHost.Reset(DataPath);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset(DataPath);
    }
}
