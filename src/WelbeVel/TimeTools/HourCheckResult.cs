namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Where the time of the last check came from.
    /// </summary>
    public enum HourCheckResult
    {
        /// <summary>
        /// The time server answered.
        /// </summary>
        ServerTime,

        /// <summary>
        /// No server time; the device clock is used.
        /// </summary>
        DeviceTime
    }
}
