namespace WelbeVel.Cloud
{
    using System;

    /// <summary>
    /// A save found in the cloud: its name and how long it was played.
    /// </summary>
    public class SaveMeta
    {
        public string Name;
        public TimeSpan TotalPlayedTime;
    }
}
