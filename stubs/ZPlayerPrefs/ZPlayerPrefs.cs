// Stand-in for the ZPlayerPrefs encrypted-prefs asset: a plain pass-through to UnityEngine.PlayerPrefs (no encryption).
using UnityEngine;

public static class ZPlayerPrefs
{
    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
