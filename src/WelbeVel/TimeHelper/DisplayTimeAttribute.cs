using UnityEngine;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// Editor drawer hint: which parts (days, hours, minutes, seconds) of a TimeInfo to show.
    /// </summary>
    public class DisplayTimeAttribute : PropertyAttribute
    {
        public readonly bool Days;
        public readonly bool Hours;
        public readonly bool Minutes;
        public readonly bool Seconds;

        public DisplayTimeAttribute(bool days, bool hours, bool minutes, bool seconds)
        {
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }
    }
}
