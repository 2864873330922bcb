/*
 * Eleven time formats with explicit values from 0 to 10, so reordering the members never changes
 * their numbers; None at 0 is the default.
 */
namespace WelbeVel.Utility
{
    public enum TimeFormat
    {
        None            = 0,
        SSMs            = 1,
        SSMsMs          = 2,
        SSMsMsMs        = 3,
        MMSS            = 4,
        MMSSMs          = 5,
        MMSSMsMs        = 6,
        HHMM            = 7,
        HHMMSS          = 8,
        HHMMSSMs        = 9,
        HHMMSSMsMs      = 10
    }
}
