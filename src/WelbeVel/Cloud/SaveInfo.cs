namespace WelbeVel.Cloud
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One cloud save slot: the typed values by key, the total play time, the device that wrote it
    /// last and how many times it was saved.
    /// </summary>
    [Serializable]
    public class SaveInfo
    {
        /// <summary>
        /// Gets or sets the total time played.
        /// </summary>
        public TimeSpan TotalTimePlayed { get; set; }

        /// <summary>
        /// The device that saved this slot last.
        /// </summary>
        public string DeviceIdentifier;

        /// <summary>
        /// How many times this slot was saved.
        /// </summary>
        public int Count;

        /// <summary>
        /// Gets or sets the saved values by key; null until the first value is set.
        /// </summary>
        public Dictionary<string, DataInfo> Savedata { get; set; }

        public SaveInfo()
        {
            TotalTimePlayed = TimeSpan.Zero;
            DeviceIdentifier = string.Empty;
        }
    }
}
