namespace WelbeVel.Services.Impl
{
    using System;
    using System.Globalization;

    using WelbeVel.Services.Api;

    /// <summary>
    /// Reads the UTC time from a NIST daytime answer ("MJD YY-MM-DD HH:MM:SS TT L H msADV UTC(NIST) *").
    /// An answer that does not hold a time gives default(DateTime).
    /// </summary>
    public class NistDateTimeParser : IDateTimeParser
    {
        /// <summary>
        /// Parses the date.
        /// </summary>
        /// <returns>The time in UTC.</returns>
        /// <param name="resource">The daytime answer.</param>
        public DateTime ParseDate(string resource)
        {
            string[] parts = (resource ?? string.Empty).Trim().Split(' ');
            DateTime date;

            if (parts.Length < 3 || !DateTime.TryParseExact(parts[1] + " " + parts[2], "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
            {
                return default(DateTime);
            }

            return date;
        }
    }
}
