using System;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// A duration set in the Inspector as days, hours, minutes and seconds.
    /// </summary>
    [Serializable]
    public class TimeInfo
    {
        public int Days;
        public int Hours;
        public int Minutes;
        public int Seconds;

        public TimeSpan GetTimeSpan()
        {
            return new TimeSpan(Days, Hours, Minutes, Seconds);
        }
    }
}
