// Stand-in base (not a library API): the accept loop on 127.0.0.1 that the local service stand-ins (daytime server, SMTP sink) share.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LocalServices
{
    /// <summary>
    /// Listens on 127.0.0.1 on a thread of its own and hands each connection to Answer.
    /// </summary>
    public abstract class LoopbackServer : IDisposable
    {
        private TcpListener listener;
        private Thread thread;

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
            thread = new Thread(() => Serve(running)) { IsBackground = true, Name = GetType().Name };
            thread.Start();
        }

        public virtual void Stop()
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

        /// <summary>Answers one accepted connection, on the listening thread.</summary>
        protected abstract void Answer(TcpClient client);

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
                Answer(client);
            }
        }
    }
}
