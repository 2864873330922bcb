// Stand-in for GameSparksUnity and GameSparksSettings (GameSparks SDK component and settings asset): starting it makes GameSparks available.
using System;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The scene component that connects GameSparks: GS.GameSparksAvailable(true) is raised when it
/// starts and (false) when the last one is destroyed.
/// </summary>
public class GameSparksUnity : MonoBehaviour
{
    private const string DeviceIdKey = "GameSparksUnity.DeviceID";

    private static int running;

    public GameSparksSettings settings;

    private string deviceId;
    private bool started;

    /// <summary>
    /// This device's identifier, made once and kept in PlayerPrefs: a restart keeps it, a fresh
    /// install (EngineHost.Reset) gets a new one. A test may set it to play another device.
    /// </summary>
    public string DeviceID
    {
        get
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString(DeviceIdKey, deviceId);
                }
            }
            return deviceId;
        }
        set { deviceId = value; }
    }

    internal static void ResetRunning()
    {
        running = 0;
    }

    private void Start()
    {
        started = true;
        running++;
        GS.SetAvailable(true);
    }

    private void OnDestroy()
    {
        if (!started)
            return;
        started = false;
        running--;
        if (running <= 0)
        {
            running = 0;
            GS.SetAvailable(false);
        }
    }
}

/// <summary>
/// The SDK's settings asset (API key and secret in the real one; the stand-in backend needs none).
/// </summary>
public class GameSparksSettings : ScriptableObject
{
    private static GameSparksSettings instance;

    public static GameSparksSettings Instance
    {
        get
        {
            if (instance == null)
                instance = CreateInstance<GameSparksSettings>();
            return instance;
        }
    }
}
