// Stand-in for the server-time service that src's TcpConnection/ServerTimeService dial: a daytime server on 127.0.0.1.
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace LocalServices
{
    /// <summary>
    /// A daytime (RFC 867) server as time.nist.gov runs it: on each connection it writes the UTC
    /// time as one NIST line and closes, which is what ServerTimeService reads (StreamResponse
    /// reads to the end of the stream). Line format, between two newlines:
    /// "MJD YY-MM-DD HH:MM:SS 00 0 0 0.0 UTC(NIST) *".
    /// </summary>
    public class TimeServer : LoopbackServer
    {
        /// <summary>The clock the server reads; the machine's UTC clock unless a test sets it.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        /// <summary>The NIST daytime line for a UTC time, as sent (with its newlines).</summary>
        public static string Format(DateTime utc)
        {
            int mjd = (int)(utc.Date - new DateTime(1858, 11, 17)).TotalDays;
            return "\n" + mjd.ToString(CultureInfo.InvariantCulture) + " "
                + utc.ToString("yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + " 00 0 0 0.0 UTC(NIST) * \n";
        }

        protected override void Answer(TcpClient client)
        {
            using (client)
            {
                try
                {
                    byte[] line = Encoding.ASCII.GetBytes(Format(Clock().ToUniversalTime()));
                    client.GetStream().Write(line, 0, line.Length);
                }
                catch (Exception)
                {
                    // The client went away; nothing to answer.
                }
            }
        }
    }
}
