using UnityEngine;

namespace WelbeVel.Utility
{
    /// <summary>
    /// ILoadSave on PlayerPrefs; every write is saved at once, so it outlives a restart.
    /// </summary>
    public class PlayerPrefsLoadSave : ILoadSave
    {
        public int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }

        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
