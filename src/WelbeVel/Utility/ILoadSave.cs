namespace WelbeVel.Utility
{
    /// <summary>
    /// A key-value store for small saved values (ints and strings), with defaults for missing keys.
    /// </summary>
    public interface ILoadSave
    {
        int GetInt(string key, int defaultValue);
        void SetInt(string key, int value);
        string GetString(string key, string defaultValue);
        void SetString(string key, string value);
    }
}
