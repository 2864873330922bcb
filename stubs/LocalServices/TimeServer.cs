// Stand-in for the server-time service that src's TcpConnection/ServerTimeService dial: a daytime server on 127.0.0.1.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LocalServices
{
    /// <summary>
    /// A daytime (RFC 867) server as time.nist.gov runs it: on each connection it writes the UTC
    /// time as one NIST line and closes, which is what ServerTimeService reads (StreamResponse
    /// reads to the end of the stream). Line format, between two newlines:
    /// "MJD YY-MM-DD HH:MM:SS 00 0 0 0.0 UTC(NIST) *".
    /// </summary>
    public class TimeServer : IDisposable
    {
        private TcpListener listener;
        private Thread thread;

        /// <summary>The clock the server reads; the machine's UTC clock unless a test sets it.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        public string Host
        {
            get { return "127.0.0.1"; }
        }

        /// <summary>The port it listens on, once started.</summary>
        public int Port { get; private set; }

        /// <summary>Starts listening on 127.0.0.1 (port 0 picks a free port).</summary>
        public void Start(int port = 0)
        {
            if (listener != null)
                return;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener running = listener;
            thread = new Thread(() => Serve(running)) { IsBackground = true, Name = "TimeServer" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null)
                return;
            listener.Stop();
            listener = null;
            thread.Join(1000);
            thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The NIST daytime line for a UTC time, as sent (with its newlines).</summary>
        public static string Format(DateTime utc)
        {
            int mjd = (int)(utc.Date - new DateTime(1858, 11, 17)).TotalDays;
            return "\n" + mjd.ToString(CultureInfo.InvariantCulture) + " "
                + utc.ToString("yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                + " 00 0 0 0.0 UTC(NIST) * \n";
        }

        private void Serve(TcpListener running)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = running.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    // Stopped before the thread reached Accept.
                    return;
                }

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
}
